/*
 * Shows pop-up notifications one at a time, in a big or small animated style. Any that arrive
 * while one is playing or waiting to show go into a queue. Display waits until no camera cutscene
 * or dialogue scene is running, then fills text, icon and colour and starts the animation. Big
 * ones end through Dismiss, and the StopBig animation then calls Dequeue, which shows the next
 * item or hides the object.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Notification : MonoBehaviour
{
    public LocalizedText smallName;
    public LocalizedText bigName;
    public GameObject prompt;
    public TextMeshProUGUI smallAmount;
    public TextMeshProUGUI bigAmount;
    public Animator anim;
    public Image bg;
    public Image smallIcon;
    public Image bigIcon;
    public Color defaultNotificationColor;
    public Color passengerNotificationColor;
    public Sprite anotherCrab;
    public Sprite sandDollar;
    public Sprite skull;
    public Queue<NotificationData> queuedNotifs = new Queue<NotificationData>();
    bool dismissed = false;
    [HideInInspector] public NotificationData mostRecentData;
    private float timeDisplayed = 0;
    private bool waitingToDisplay = false;

    private void OnDisable()
    {
        // Deactivating the object stops a pending DisplayRoutine, so the flag is cleared here.
        // Otherwise later Play calls would keep queueing.
        waitingToDisplay = false;
    }

    public void Play(string name, bool isStowaway = false, Sprite iconSprite = null, string desc ="", int amount = 0)
    {
        NotificationData data = new NotificationData(name, isStowaway, iconSprite, desc, amount);
        // While PlayBig or PlaySmall is playing, or a notification is waiting to show, new
        // notifications wait in the queue. Otherwise they show at once.
        if (waitingToDisplay || anim.GetCurrentAnimatorStateInfo(0).IsName("PlayBig") || anim.GetCurrentAnimatorStateInfo(0).IsName("PlaySmall"))
        {
            queuedNotifs.Enqueue(data);
        }
        else
        {
            mostRecentData = data;
            Display(data);
        }
    }
    //Called by animation, along with popup video
    public void Dismiss()
    {
        if (!dismissed)
        {
            // Only a big notification shown for over one second can be dismissed. The flag then
            // blocks repeat calls until the next display resets it.
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("PlayBig") && timeDisplayed + 1 < Time.time)
            {
                dismissed = true;
                anim.Play("StopBig");
            }
        }
    }

    public void DeathDefianceNotif(bool fromAnotherCrab)
    {
        if (fromAnotherCrab)
        {
            Play(LocalizedText.GetText("Notif_DeathDefiance"), true, anotherCrab);
        }
        else
        {
            Play(LocalizedText.GetText("Notif_DeathDefiance"), false);
        }
    }
    public void SandDollarNotif()
    {
        Play(LocalizedText.GetText("Notif_SandDollar"), true, sandDollar);
    }

    //Don't call directly, animation in StopBig calls this.
    public void Dequeue()
    {
        // With the queue empty the object hides itself, so the next Play shows its notification
        // directly.
        if (queuedNotifs.Count == 0)
        {
            gameObject.SetActive(false);
        }
        else
        {
            mostRecentData = queuedNotifs.Dequeue();
            Display(mostRecentData);
        }
    }

    private void Display(NotificationData newData)
    {
        gameObject.SetActive(true);
        // Set before the coroutine starts, so that Play queues new notifications while this one
        // waits for a cutscene or dialogue to end.
        waitingToDisplay = true;
        StartCoroutine(DisplayRoutine(newData));
    }

    private IEnumerator DisplayRoutine(NotificationData newData)
    {
        while (CameraController.instance.inCutscene || DialogueManager.instance.playingScene)
        {
            yield return null;
        }

        waitingToDisplay = false;
        dismissed = false;
        timeDisplayed = Time.time;
        // isStowaway picks the passenger colour. isBig picks which of the two sets of text, icon
        // and amount gets filled.
        bg.color = newData.isStowaway ? passengerNotificationColor : defaultNotificationColor;
        LocalizedText textInstance = newData.isBig ? bigName : smallName;
        Image icon = newData.isBig ? bigIcon : smallIcon;
        TextMeshProUGUI tm = newData.isBig ? bigAmount : smallAmount;
        tm.text = "x" + newData.amount.ToString();
        textInstance.SetText(newData.name);
        anim.Play(newData.isBig ? "PlayBig" : "PlaySmall");
        if (icon != null)
        {
            if (icon && newData.iconSprite != null)
            {
                icon.gameObject.SetActive(true);
                icon.sprite = newData.iconSprite;
                // The amount shows only with an icon and an amount above 0, so an amount of 0
                // never shows x0.
                tm.gameObject.SetActive(newData.amount > 0);
            }
            else
            {
                icon.gameObject.SetActive(false);
                tm.gameObject.SetActive(false);
            }
        }

        if (newData.isBig)
        {
            // A big notification dismisses itself after 10 seconds if nothing dismissed it sooner.
            yield return new WaitForSeconds(10);
            Dismiss();
        }
        else
        {
            yield return new WaitForSeconds(3);
            mostRecentData.name = "";
        }
    }
}
