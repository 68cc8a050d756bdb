using System;
using NaughtyAttributes;
using TMPro;
using Unity.Mathematics;
using Screen = UnityEngine.Screen;

#if UNITY_EDITOR
using UnityEditor;
#endif

#pragma warning disable CS1591

using UnityEngine;
using UnityEngine.UI;

public class ShellPopup : MonoBehaviour
{
	public GameObject       popup;
	public TextMeshProUGUI  nameText;
	public Image            shellHealthBar;
	public Gradient         shellHealthColorGradient;
	public TextMeshProUGUI  shellHealthText;
	public TextMeshProUGUI  shellMaxHealthText;
	public TextMeshProUGUI  damageReductionText;
	public Image            damageReductionImage;
	public TextMeshProUGUI  weightText;
	public Image            weightImage;
	public Image            newShellImage;
	public TextMeshProUGUI  atkStatText;
	public TextMeshProUGUI  msgStatText;
	public TextMeshProUGUI  resStatText;
	public Image            atkStatImage;
	public Image            msgStatImage;
	public Image            resStatImage;
	public TextMeshProUGUI  activeAbilityText;
	public Image            activeAbilityImage;
	public GameObject       shellAbility;
	public Image            shellIcon;
	public Transform        umamiCostsTransform;
	public Image            defArrow;
	public Image            weightArrow;
	public Image            extraStatsArrow;
	public Image            healthArrow;
	public Color            arrowGreen;
	public Color            arrowRed;
	public Color            worseColor;
	public Color            betterColor;
	public Shell            currentShell;
	public RectTransform    rect;
	public Color            equalColor          = Color.white;
	public bool             snapToShellPosition;
	public bool             setPosition         = true;
	public UIThumbnailWindow thumbnailWindow;

#region EXPOSED METHODS

	public void OpenCurrent()
	{
		if( Player.singlePlayer ) {
			OpenPopup( Player.singlePlayer.equippedShell, null, false );
		}
	}

#endregion

#region EVENT METHODS

	private void OnEnable()
	{
		SetText();
	}

	private void SetText()
	{
		if( currentShell ) {
			nameText.text                = LocalizedText.GetText( currentShell.stats.displayName, true );
			if( currentShell.stats.umamiAbility ) {
				activeAbilityText.text  = LocalizedText.GetText( currentShell.stats.umamiAbility.displayName, true );
				activeAbilityImage.color = currentShell.stats.umamiAbility.color;
			}
			ShellStats.WEIGHT shellWeight = currentShell.GetRollWeight();
			var        str         = LocalizedText.GetText( "Light", true );
			if( shellWeight == ShellStats.WEIGHT.Medium ) {
				str = LocalizedText.GetText( "Medium", true );
			} else if( shellWeight == ShellStats.WEIGHT.Heavy ) {
				str = LocalizedText.GetText( "Heavy", true );
			}

			weightText.text = str;
		}
	}

	private void Update()
	{
		if( currentShell && currentShell != Player.singlePlayer.equippedShellHammer ) {
			if( !Player.singlePlayer.swappingShell || GameManager.instance.IsPaused() ) {
				SetRectPosition();
			}
		}
		popup.SetActive( gameObject.activeSelf );
	}

	protected virtual void SetRectPosition()
	{
		if( snapToShellPosition ) {
			rect.position = CameraController.instance.cam.WorldToScreenPoint( currentShell.view.GetCenterTop() );
			if( rect.position.z < 0 ) {
				rect.position = new Vector3( 10000, 0, 0 );
			}
		}

	}

#endregion

#region METHODS

	public void OpenPopup( Shell shell, Shell currentShell = null, bool playSound = true )
	{
		if( gameObject.activeSelf && shell != null && ReferenceEquals( this.currentShell, shell ) ) {
			return;
		}
		this.currentShell = shell;
		if( shell == null ) {
			ClosePopup();
			return;
		}
		shellAbility.SetActive( CrabFile.current.unlocks[SkillTreeUnlocks.ShellAbility].unlocked || ( shell.stats.umamiAbility && shell.stats.umamiAbility.shellTech == TechHolder.ShellTech.Shoot ) );
		newShellImage.gameObject.SetActive( shell.IsNewShell() );
		popup.SetActive( gameObject.activeSelf );
		gameObject.SetActive( true );

		SetRectPosition();
		SetText();


		float healthAmount = shell.health;
		if( !shell.gameObject.scene.IsValid() ) {
			healthAmount = shell.stats.startingHealth;
		}
		shellHealthBar.fillAmount = healthAmount / shell.stats.startingHealth;
		shellHealthBar.color      = shellHealthColorGradient.Evaluate( shellHealthBar.fillAmount );

		shellHealthText.text = Mathf.RoundToInt( healthAmount ).ToString();
		shellMaxHealthText.text = Mathf.RoundToInt( shell.stats.startingHealth ).ToString();
		damageReductionText.text = Mathf.RoundToInt( shell.stats.defStat ).ToString();

		// --- Shell Icon ---
		shellIcon.sprite = shell.stats.shellCollectable.GetIcon();

		atkStatImage.gameObject.SetActive( false );
		msgStatImage.gameObject.SetActive( false );
		resStatImage.gameObject.SetActive( false );
		int statValues        = 0;
		int currentStatValues = 0;
		for( int i = 0; i < shell.stats.additionalStats.Length; i++ ) {
			if( shell.stats.additionalStats[i].type == StatBlock.StatType.ATK ) {
				atkStatText.text = shell.stats.additionalStats[i].value.ToString();
				atkStatImage.gameObject.SetActive( shell.stats.additionalStats[i].value > 0 );
				statValues += shell.stats.additionalStats[i].value;
			}
			if( shell.stats.additionalStats[i].type == StatBlock.StatType.MSG ) {
				msgStatText.text = shell.stats.additionalStats[i].value.ToString();
				msgStatImage.gameObject.SetActive( shell.stats.additionalStats[i].value > 0 );
				statValues += shell.stats.additionalStats[i].value;
			}
			if( shell.stats.additionalStats[i].type == StatBlock.StatType.RES ) {
				resStatText.text = shell.stats.additionalStats[i].value.ToString();
				resStatImage.gameObject.SetActive( shell.stats.additionalStats[i].value > 0 );
				statValues += shell.stats.additionalStats[i].value;
			}
		}
		if( currentShell ) {
			for( int i = 0; i < currentShell.stats.additionalStats.Length; i++ ) {
				if( currentShell.stats.additionalStats[i].type == StatBlock.StatType.ATK ) {
					currentStatValues += currentShell.stats.additionalStats[i].value;
				}
				if( currentShell.stats.additionalStats[i].type == StatBlock.StatType.MSG ) {
					currentStatValues += currentShell.stats.additionalStats[i].value;
				}
				if( currentShell.stats.additionalStats[i].type == StatBlock.StatType.RES ) {
					currentStatValues += currentShell.stats.additionalStats[i].value;
				}
			}
			SetArrow( defArrow, Mathf.RoundToInt( Math.Sign( ( shell.stats.defStat - currentShell.stats.defStat ) ) ) );
			SetArrow( weightArrow, Mathf.RoundToInt( Math.Sign( ( int )currentShell.GetRollWeight() - ( int )shell.GetRollWeight() ) ), -1 );
			SetArrow( healthArrow, Mathf.RoundToInt( Math.Sign( ( shell.health - currentShell.health ) ) ) );
			SetArrow( extraStatsArrow, Mathf.RoundToInt( Math.Sign( ( statValues - currentStatValues ) ) ) );
		} else {
			SetArrow( defArrow, 0 );
			SetArrow( weightArrow, 0 );
			SetArrow( healthArrow, 0 );
			SetArrow( extraStatsArrow, 0 );
		}
		if( shell.stats.umamiAbility ) {
			for( int i = 0; i < umamiCostsTransform.childCount; i++ ) {
				umamiCostsTransform.GetChild( i ).gameObject.SetActive( ( ( i + 1 ) * 100 <= shell.stats.umamiAbility.umamiCost ) );
			}
		}
		activeAbilityText.enabled = shell.stats.umamiAbility;
	}

	private void SetArrow( Image arrow, int sign, int inverseDir = 1 )
	{
		if( sign > 0 ) {
			arrow.color   = arrowGreen;
			arrow.enabled = true;
			arrow.transform.localScale = new Vector3( 1, -1 * inverseDir, 1 );
		} else if( sign < 0 ) {
			arrow.color                = arrowRed;
			arrow.enabled              = true;
			arrow.transform.localScale = new Vector3( 1, 1 * inverseDir, 1 );
		} else {
			arrow.enabled = false;
		}
	}

	public void ClosePopup()
	{
		gameObject.SetActive( false );
		popup.SetActive( false );
	}

	public void SetThumbnail()
	{
		thumbnailWindow?.Set( currentShell );
	}

#endregion

}
