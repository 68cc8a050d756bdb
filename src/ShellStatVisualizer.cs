/*
 * This builds a scatter plot of shell stats on a UI parent. Start creates one icon per entry in
 * asset.shells plus labelled axis markers, and Update places them every frame. The x axis is
 * startingHealth and the y axis is defStat capped at 50, both mapped through scale and offset.
 * Icons show either the localized name or a weight letter, and can be filtered by weight and by
 * shell ability.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using TMPro;
using UnityEngine;

public class ShellStatVisualizer : MonoBehaviour
{
    private List<TextMeshProUGUI> shells = new List<TextMeshProUGUI>();
    private List<GameObject> xMarkers = new List<GameObject>(), yMarkers = new List<GameObject>();

    public AssetListCollection asset;
    public TextMeshProUGUI shellIcon;
    public GameObject xMarker;
    public GameObject yMarker;
    public Transform parent;
    public Vector2 scale, offset;

    public float shellScale;
    public int xMarkerCount, yMarkerCount;

    [BoxGroup("Sort")] public bool showName;

    [BoxGroup("Sort")] public bool showByWeight;
    [BoxGroup("Sort")] public ShellStats.WEIGHT weight;

    [BoxGroup("Sort")] public bool showByShellAbility;
    [BoxGroup("Sort")] public TechHolder.ShellTech shellAbility;


    void Start()
    {
        // Icons are created in asset.shells order, so shells[i] matches asset.shells[i] in Update;
        // entries added after Start get no icon.
        for (int i = 0; i < asset.shells.Count; i++)
        {
            TextMeshProUGUI shell = Instantiate(shellIcon, parent);
            shell.GetComponentInChildren<UnityEngine.UI.Image>().sprite = asset.shells[i].stats.shellCollectable.GetIcon();
            shells.Add(shell);
        }

        for (int i = 0; i < xMarkerCount; i++)
        {
            GameObject marker = Instantiate(xMarker, parent);
            // X labels step by 10 (0, 10, 20...) to match Update's i * 10 x positions; Y labels
            // below step by 1.
            marker.GetComponentInChildren<TextMeshProUGUI>().text = (i * 10).ToString();
            xMarkers.Add(marker);
        }

        for (int i = 0; i < yMarkerCount; i++)
        {
            GameObject marker = Instantiate(yMarker, parent);
            marker.GetComponentInChildren<TextMeshProUGUI>().text = i.ToString();
            yMarkers.Add(marker);
        }
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < shells.Count; i++)
        {
            if(showName)
            {
                shells[i].text = asset.shells[i].stats.localizedDisplayName;
            }
            else
            {
                // Heavy shows L, Medium shows M, and every other weight shows S.
                if(asset.shells[i].stats.weight == ShellStats.WEIGHT.Heavy)
                {
                    shells[i].text = "L";
                }
                else if(asset.shells[i].stats.weight == ShellStats.WEIGHT.Medium)
                {
                    shells[i].text = "M";
                }
                else
                {
                    shells[i].text = "S";
                }
            }

            // Shown only if each enabled filter passes; the ability filter also hides shells with
            // no umamiAbility.
            shells[i].gameObject.SetActive((!showByWeight || asset.shells[i].stats.weight == weight) && (!showByShellAbility || (asset.shells[i].stats.umamiAbility && asset.shells[i].stats.umamiAbility.shellTech == shellAbility)));

            // Example: startingHealth 40, defStat 70, scale (2, 3), offset (10, 5) give x =
            // 40*2+10 = 90 and y = 50*3+5 = 155.
            shells[i].transform.position = new Vector3(asset.shells[i].stats.startingHealth * scale.x + offset.x, Mathf.Min(asset.shells[i].stats.defStat, 50) * scale.y + offset.y, 0);

            shells[i].transform.localScale = Vector3.one * shellScale;
        }

        for (int i = 0; i < xMarkers.Count; i++)
        {
            // X markers lie along y = offset.y and y markers along x = offset.x, so the two rows
            // meet at offset.
            xMarkers[i].transform.position = new Vector3((i * 10) * scale.x + offset.x, offset.y, 0);
        }

        for (int i = 0; i < yMarkers.Count; i++)
        {
            yMarkers[i].transform.position = new Vector3(offset.x, i * scale.y + offset.y, 0);
        }
    }
}
