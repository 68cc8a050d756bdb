using TMPro;
using UnityEngine;
using UnityEngine.UI;
using NaughtyAttributes;

/// <summary>
/// Builds the credits list from the Credits CSV. Column 0 holds text or row markers, column 1 the
/// row type or role text, column 2 a localization key.
/// </summary>
public class CreditsManager : MonoBehaviour
{
    private static string[,] MAIN_TABLE;
    public const string MAIN_PATH = "Localization/Credits";

    public GameObject[] preamble;
    public GameObject[] postamble;
    public Transform creditsListTransform;
    public GameObject creditHeader;
    public GameObject creditSubheader;
    public GameObject creditExtra;
    public GameObject creditTitled;
    public GameObject creditBasic;

    public static void LoadMainTable()
    {
        TextAsset textAsset = Resources.Load(MAIN_PATH) as TextAsset;
        // The grid is indexed [column, row].
        MAIN_TABLE = CSVReader.SplitCsvGrid(textAsset.text, true);

        CSVReader.DebugOutputGrid(MAIN_TABLE);
    }

    private static int lineLength;

    [Button]
    public void Spawn()
    {
        // Both tables are reloaded on every Spawn, so CSV edits show up on the next call.
        LocalizedText.LoadMainTable();
        LoadMainTable();

        // Cleared first so repeated Spawn calls don't stack entries.
        Clear();

        for(int p = 0; p < preamble.Length; p++) {
            Instantiate(preamble[p], creditsListTransform);
        }

        int offset = 0;
        // offset counts rows already consumed by the previous entry; they are skipped by adding
        // offset to i at the start of the next pass.
        for (int i = 0; i < MAIN_TABLE.GetUpperBound(1) - offset; i++)
        {
            if (offset > 0)
            {
                i += offset;
                offset = 0;
            }
            // Column 1 sets the row type: empty is a header, "%" a subheader, "#" an extra.
            // Anything else is a person entry.
            bool header = MAIN_TABLE[1, i] == null || MAIN_TABLE[1, i].Equals("");
            bool subheader = MAIN_TABLE[1, i] != null && MAIN_TABLE[1, i].Equals("%");
            bool extra = MAIN_TABLE[1, i] != null && MAIN_TABLE[1, i].Equals("#");

            if (header)
            {
                GameObject g = Instantiate(creditHeader, creditsListTransform);
                

                LocalizedText loc = g.GetComponentInChildren<LocalizedText>();
                if(loc != null) {
                    loc.SetIndex(MAIN_TABLE[2, i]);
                    // A non-empty key lets LocalizedText fill the text; otherwise column 0 is
                    // shown as written.
                    if(!loc.index.Equals("")) {
                        loc.autoSet = true;
                    } else {
                        loc.SetText(MAIN_TABLE[0, i]);
                    }
                    
                }


                g.name = "HEADER_" + MAIN_TABLE[0, i];
            }
            else if (subheader)
            {
                GameObject g = Instantiate(creditSubheader, creditsListTransform);

                LocalizedText loc = g.GetComponentInChildren<LocalizedText>();
                if(loc != null) {
                    loc.SetIndex(MAIN_TABLE[2, i]);
                    if(!loc.index.Equals("")) {
                        loc.autoSet = true;
                    } else {
                        loc.SetText(MAIN_TABLE[0, i]);
                    }
                }

                g.name = "--SUBHEADER_" + MAIN_TABLE[0, i];
                
            }
            else if (extra)
            {
                GameObject g = Instantiate(creditExtra, creditsListTransform);

                LocalizedText loc = g.GetComponentInChildren<LocalizedText>();
                if(loc != null) {
                    loc.SetIndex(MAIN_TABLE[2, i]);
                    if(!loc.index.Equals("")) {
                        loc.autoSet = true;
                    } else {
                        loc.SetText(MAIN_TABLE[0, i]);
                    }
                }

                g.name = "--CREDIT_" + MAIN_TABLE[0, i];
                
            }
            else
            {
                int line = 0;
                // Column 0 longer than one character makes a titled credit. Empty or a
                // single-character marker makes a basic block.
                if (MAIN_TABLE[0, i] != null && !MAIN_TABLE[0, i].Equals("") && MAIN_TABLE[0, i].Length != 1)
                {
                    GameObject g = Instantiate(creditTitled, creditsListTransform);

                    TextMeshProUGUI[] texts = g.GetComponentsInChildren<TextMeshProUGUI>();
                    LocalizedText loc = g.GetComponentInChildren<LocalizedText>();
                    if(loc != null) {
                        loc.SetIndex(MAIN_TABLE[2, i]);
                        if(!loc.index.Equals("")) {
                            loc.autoSet = true;
                        } else {
                            loc.SetText(MAIN_TABLE[0, i]);
                        }
                    }

                    g.name = "----CREDIT_" + MAIN_TABLE[0, i];

                    texts[0].text = "";
                    if(MAIN_TABLE[1, i] != null && !MAIN_TABLE[1, i].Equals("")) { 
                        texts[0].text += MAIN_TABLE[1, i];
                        texts[0].text += "\n";
                        line++;


                        // Following rows with "#" in column 0 add lines to the same entry. A role
                        // row plus two "#" rows gives three lines and offset 2.
                        while (MAIN_TABLE[0, i + line] != null && MAIN_TABLE[0, i + line].Equals("#")) {
                            offset++;
                            texts[0].text += MAIN_TABLE[1, i + line];
                            texts[0].text += "\n";
                            line++;
                        }
                    }
                }
                else
                {
                    GameObject g = Instantiate(creditBasic, creditsListTransform);
                    TextMeshProUGUI txt = g.GetComponentInChildren<TextMeshProUGUI>();
                    txt.text = "";

                    // Consecutive "%" rows join one block. The first is the current row, so only
                    // later ones add to offset: three rows give offset 2.
                    while(MAIN_TABLE[0, i + line] != null && MAIN_TABLE[0, i + line].Equals("%")) {
                        if(line > 0) {
                            offset++;
                        }

                        txt.text += MAIN_TABLE[1, i + line];
                        txt.text += "\n";
                        line++;
                    }
                    
                }
            }
        }

        for(int p = 0; p < postamble.Length; p++) {
            Instantiate(postamble[p], creditsListTransform);
        }

        // Forces the layout group to recompute positions for the new children.
        Canvas.ForceUpdateCanvases();
        creditsListTransform.GetComponent<VerticalLayoutGroup>().enabled = false;
        creditsListTransform.GetComponent<VerticalLayoutGroup>().enabled = true;
    }

    public void Clear()
    {
        while(creditsListTransform.childCount > 0)
        {
            // The child must go at once so childCount drops. With a deferred Destroy, index 0
            // would stay and the loop would not end.
            DestroyImmediate(creditsListTransform.GetChild(0).gameObject);
        }
    }
}
