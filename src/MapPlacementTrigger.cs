/*
 * Drives the board where three map pieces are placed, reading and writing progress flags on the
 * current save. One piece is placed per interaction in a fixed priority, grove then flotsam then
 * pagurus, each starting its chatter, marking it placed and clearing the left-city flag; once all
 * three are placed, the map is marked completed. A follow-up coroutine waits out the dialogue
 * scene, triggers a progress check and turns the VFX back on only if another piece is pending. The
 * shown board pieces are rebuilt from the placed flags on enable and before each placement.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MapPlacementTrigger : InteractableEntity
{
    private GameObject[] pieceOrder = new GameObject[3];

    public GameObject flotsamPiece;
    public GameObject pagurusPiece;
    public GameObject finalPiece;

    public Transform vfx;

    /// <summary>
    /// UpdateNextPiece sets at most one of these, and none when nothing is pending.
    /// </summary>
    private bool placingGrove = false;
    private bool placingFlotsam = false;
    private bool placingPagurus = false;

    public override bool interactable => playerHasUnplacedMapPiece;

    public override void Interact()
    {
        UpdateShownPieces();
        PlaceNextPiece();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        UpdateShownPieces();
        UpdateNextPiece();
    }

    protected override void Start()
    {
        base.Start();
        UpdateNextPiece();
    }

    /// <summary>
    /// Picks the first piece that was collected but not placed, hides the VFX when there is none,
    /// and publishes the result to the story variable willPlacePiece.
    /// </summary>
    void UpdateNextPiece()
    {
        placingGrove = false;
        placingFlotsam = false;
        placingPagurus = false;

        if (CrabFile.current.progressData[ProgressData.NewCarciniaProgress.GotExpiredGroveMap].unlocked
        && !CrabFile.current.progressData[ProgressData.NewCarciniaProgress.PlacedExpiredGroveMap].unlocked)
        {
            placingGrove = true;
        }
        else if (CrabFile.current.progressData[ProgressData.NewCarciniaProgress.GotFlotsamValeMap].unlocked
            && !CrabFile.current.progressData[ProgressData.NewCarciniaProgress.PlacedFlotsamValeMap].unlocked)
        {
            placingFlotsam = true;
        }
        else if (CrabFile.current.progressData[ProgressData.NewCarciniaProgress.GotPagurusMap].unlocked
            && !CrabFile.current.progressData[ProgressData.NewCarciniaProgress.PlacedPagurusMap].unlocked)
        {
            placingPagurus = true;
        }
        else
        {
            DeactivateInteractable();
        }

        var willPlace = placingGrove || placingFlotsam || placingPagurus;

        DialogueManager.story.variablesState["willPlacePiece"] = willPlace;
    }

    void PlaceNextPiece()
    {
        // Recomputed so the flags match the save right before placing.
        UpdateNextPiece();
        CrabFile.current.progressData[ProgressData.NewCarciniaProgress.LeftCitySincePlacingMap].unlocked = false;
        // The branch order differs from UpdateNextPiece's priority, but at most one flag is set,
        // so one piece is placed per call.
        if (placingFlotsam)
        {
            DialogueManager.instance.StartChatter("Map_Place_Flotsam");

            //Mark as completed
            CrabFile.current.progressData[ProgressData.NewCarciniaProgress.PlacedFlotsamValeMap].unlocked = true;
            DeactivateInteractable();
            StartCoroutine(MapPlacementSceneRoutine());
        }

        else if (placingPagurus)
        {
            DialogueManager.instance.StartChatter("Map_Place_Pagurus");

            //Mark as completed
            CrabFile.current.progressData[ProgressData.NewCarciniaProgress.PlacedPagurusMap].unlocked = true;
            DeactivateInteractable();
            StartCoroutine(MapPlacementSceneRoutine());
        }

        else if (placingGrove)
        {
            DialogueManager.instance.StartChatter("Map_Place_Grove");

            //Mark as completed
            CrabFile.current.progressData[ProgressData.NewCarciniaProgress.PlacedExpiredGroveMap].unlocked = true;
            DeactivateInteractable();
            StartCoroutine(MapPlacementSceneRoutine());
        }

        // Completion is set on whichever placement finishes the set of three.
        if (CrabFile.current.progressData[ProgressData.NewCarciniaProgress.PlacedFlotsamValeMap].unlocked &&
            CrabFile.current.progressData[ProgressData.NewCarciniaProgress.PlacedPagurusMap].unlocked &&
            CrabFile.current.progressData[ProgressData.NewCarciniaProgress.PlacedExpiredGroveMap].unlocked)
        {
            CrabFile.current.progressData[ProgressData.NewCarciniaProgress.CompletedMap].unlocked = true;
        }

        // Points the flags and willPlacePiece at the next pending piece, if any.
        UpdateNextPiece();
    }

    IEnumerator MapPlacementSceneRoutine()
    {
        // Skips one frame before polling playingScene, then waits for the scene to end.
        yield return null;
        
        while (DialogueManager.instance.playingScene)
        {
            yield return null;
        }
        
        GameManager.events.CheckProgress();

        UpdateNextPiece();

        bool active = placingGrove || placingFlotsam || placingPagurus;
        // The VFX returns only when another collected piece still awaits placement.
        vfx.gameObject.SetActive(active);
    }

    void DeactivateInteractable()
    {
        vfx.gameObject.SetActive(false);
    }

    void UpdateShownPieces()
    {
        bool placedFlotsam = false;
        bool placedPagurus = false;
        bool placedAll = false;

        bool groveDone = CrabFile.current.progressData[ProgressData.NewCarciniaProgress.PlacedExpiredGroveMap].unlocked;
        bool pagurusDone = CrabFile.current.progressData[ProgressData.NewCarciniaProgress.PlacedPagurusMap].unlocked;
        bool flotsamDone = CrabFile.current.progressData[ProgressData.NewCarciniaProgress.PlacedFlotsamValeMap].unlocked;

        // Once grove is placed, visuals follow counts: grove alone shows the flotsam piece, grove
        // plus either other shows flotsam and pagurus, and all three add the final piece; without
        // grove each piece follows its own flag.
        if (groveDone && pagurusDone && flotsamDone)
        {
            placedAll = true;
        }
        else if (groveDone)
        {
            placedFlotsam = true;

            if (pagurusDone || flotsamDone)
            {
                placedPagurus = true;
            }
        }
        else
        {
            if (flotsamDone)
            {
                placedFlotsam = true;
            }
            if (pagurusDone)
            {
                placedPagurus = true;
            }
        }

        flotsamPiece.SetActive(placedFlotsam || placedAll);
        pagurusPiece.SetActive(placedPagurus || placedAll);
        finalPiece.SetActive(placedAll);
    }

    /// <summary>
    /// The same three checks as UpdateNextPiece without side effects; it drives interactable.
    /// </summary>
    public static bool playerHasUnplacedMapPiece
    {
        get
        {
            if (CrabFile.current.progressData[ProgressData.NewCarciniaProgress.GotExpiredGroveMap].unlocked
            && !CrabFile.current.progressData[ProgressData.NewCarciniaProgress.PlacedExpiredGroveMap].unlocked)
            {
                return true;
            }

            if (CrabFile.current.progressData[ProgressData.NewCarciniaProgress.GotFlotsamValeMap].unlocked
            && !CrabFile.current.progressData[ProgressData.NewCarciniaProgress.PlacedFlotsamValeMap].unlocked)
            {
                return true;
            }
            
            if (CrabFile.current.progressData[ProgressData.NewCarciniaProgress.GotPagurusMap].unlocked
            && !CrabFile.current.progressData[ProgressData.NewCarciniaProgress.PlacedPagurusMap].unlocked)
            {
                return true;
            }

            return false;
        }
    }

    void RevealFlotsam()
    {
        StartCoroutine(RevealPiece(flotsamPiece, 1));
    }

    void RevealPagurus()
    {
        StartCoroutine(RevealPiece(pagurusPiece, 2));
    }

    void RevealFinal()
    {
        StartCoroutine(RevealPiece(finalPiece, 3));
    }

    /// <summary>
    /// Starts the piece 5 units to its right, tweens the shader float _animate from 0.2 to 1 over 2
    /// seconds, then slides the piece back over 0.5 seconds; sounds play at 1.25 and 2 seconds and
    /// the camera shakes at 2.5, with pieceNumber 3 selecting the final sounds.
    /// </summary>
    IEnumerator RevealPiece(GameObject go, int pieceNumber)
    {
        go.SetActive(true);
        var pos = go.transform.position;
        go.transform.position += go.transform.right * 5;
        var mr = go.GetComponent<Renderer>();
        // Reading material gives this renderer its own material instance, so objects sharing the
        // original are unaffected.
        mr.material.SetFloat("_animate", 0.2f);
        Tween t = mr.material.DOFloat(1, "_animate", 2);
        t.SetEase(Ease.OutCubic);
        Sequence seq = DOTween.Sequence();
        seq.Append(t);
        seq.Append(go.transform.DOMove(pos, 0.5f));

        t.SetEase(Ease.InBack);
        yield return new WaitForSeconds(1.25f);
        AudioManager.PlayOneShot(pieceNumber == 3 ? "CutsceneSFX/12_13_14_Maps/Map_Summon_Final" : "CutsceneSFX/12_13_14_Maps/Map_Summon", this.transform.position, true);
        yield return new WaitForSeconds(0.75f);
        AudioManager.PlayOneShot(pieceNumber == 3 ? "CutsceneSFX/12_13_14_Maps/Map_Splat_Jingle_Final" : "CutsceneSFX/12_13_14_Maps/Map_Splat_Jingle", this.transform.position, true);
        yield return new WaitForSeconds(0.5f);
        CameraController.instance.Shake(7f);
    }
}
