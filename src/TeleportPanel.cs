using System;
using System.Collections;
using NaughtyAttributes;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#if UNITY_EDITOR
using UnityEditor;
#endif
#pragma warning disable CS1591

public class TeleportPanel : MenuWindow
{
	public MssHistory mssHistory;
	[ ReadOnly ] public bool isDebug;
	public        ZoneSelection currentSelection;

	[ BoxGroup( "Fields" ) ] public Image            thumbnail;
	[ BoxGroup( "Fields" ) ] public TextMeshProUGUI  header;
	[ BoxGroup( "Fields" ) ] public TextMeshProUGUI  headerOutline;
	[ BoxGroup( "Fields" ) ] public TextMeshProUGUI  description;
	[ HideInInspector ] public GameObject previousZoneButton;
	[ BoxGroup( "Fields" ) ] public UmamiCrystalTotalCounter umamiCrystalTotalCounter;

	[ BoxGroup( "Fields" ) ] public ButtonList mssButtonList;
	public                          ButtonList zoneButtonList;

	[ BoxGroup( "Fields" ) ] public ButtonFlag[]    zoneButtons;
	[ BoxGroup( "Fields" ) ] public MSSShellButton[] mssButtons;

	static string queuedChatter;

#region INHERITED METHODS

	protected override void Awake()
	{
		base.Awake();
		Init();
	}

	[ Button() ]
	public void Init()
	{
		InitZoneButtons();
	}

	void InitZoneButtons()
	{
		Selectable[] zoneButtons = zoneButtonList.listElements.ToArray();
		this.zoneButtons = new ButtonFlag[zoneButtons.Length];
		for( int i = 0; i < zoneButtons.Length; i++ ) {
			this.zoneButtons[i] = zoneButtons[i].GetComponent<ButtonFlag>();
		}
	}

	public void SetSelection( ZoneSelection goal )
	{
		thumbnail.enabled    = false;
		description.text     = "";
		currentSelection     = goal;

		for( int i = 0; i < mssButtons.Length; i++ ) {
			SetMssButtonsActive( goal, i );
		}

		if( GUIManager.instance.eventSystem.currentSelectedGameObject ) {
			mssButtonList.selectOnLeft = GUIManager.instance.eventSystem.currentSelectedGameObject.GetComponent<Selectable>();
		} else {
			mssButtonList.selectOnLeft = zoneButtonList.FindFirstActive().GetComponent<Selectable>();
		}
		var mssListFirstActive     = mssButtonList.FindFirstActive();
		if( mssListFirstActive ) {
			zoneButtonList.selectOnRight = mssListFirstActive.GetComponent<Button>();
		}
		zoneButtonList.InitializeNavigation();
		mssButtonList.InitializeNavigation();
	}

	public IEnumerator InitZoneSelectionNextFrame()
	{
		yield return null;
		mssButtonList.InitializeSelection();
		var startingSelectedObject = mssButtonList.GetStartingSelectedObject();
		GUIManager.instance.SetSelectedObject( startingSelectedObject ? startingSelectedObject.gameObject : null );
	}

	public void MssButton( int index )
	{
		MSSCollectable mss = GetMss( currentSelection, index );
		// --- Shell Teleport ---
		if( mss != null ) {
			AudioManager.PlayOneShot( "MSS/MSS_Teleport" );
			isDebug = false;
			GUIManager.instance.MSSMenuManager.isDebug = false;
			GameManager.instance.StartCoroutine( WarpToShellRoutine( mss ) );
		}
	}

	public static void QueueChatter( string s )
	{
		queuedChatter = s;
	}
	
	IEnumerator WarpToShellRoutine( MSSCollectable targetLocation )
	{
		// --- Close Window ---
		GUIManager.instance.CloseAllWindows();
		GameManager.events.TriggerShelleport();

		// --- Chatter? ---
		if( !string.IsNullOrEmpty( queuedChatter ) ) {
			DialogueManager.instance.StartChatter( queuedChatter );
			queuedChatter = null;

			// Wait for chatter to end
			yield return null;
			while( DialogueManager.instance.playingScene ) {
				yield return null;
			}
		}

		// --- Create sp ---
		var locationData = ScriptableObject.CreateInstance<PlayerLocationData>();
		locationData.SetSpawnerMSS( targetLocation.dest, targetLocation.index );

		// --- Load ---
		GUIManager.instance.Load( GUIManager.instance.blackFadeLoaderIllustrated, LoadWarpLocationRoutine( targetLocation ) );
		AreaMap.RefreshDataMap( locationData );
	}

	IEnumerator LoadWarpLocationRoutine( MSSCollectable targetLocation )
	{
		// try warping standard shell
		if( targetLocation.IsThisInTheLevel() ) {
			yield return targetLocation.TeleportToShell();

		} else {

            // remove this level entirely
            yield return LevelDirector.instance.RemoveLevelMain();

            // load targeted location
            CrabFile.current.locationData.SetSpawnerMSS( targetLocation.dest, targetLocation.index );
            yield return LevelDirector.instance.LoadGameFromLocation( CrabFile.current.locationData, false, false );
        }
    }
    
    public void SelectMSS( int index )
    {
        MSSCollectable mss = GetMss( currentSelection, index );

        if( mss.GetIcon() ) {
            thumbnail.sprite  = mss.GetIcon();
            thumbnail.enabled = true;

        } else {
            thumbnail.enabled = false;
        }

        description.text = GetMss( currentSelection, index ).GetLocalizedDesc();
    }

    [Button]
    public void GetKnownLocations( bool debug = false )
    {
        mssHistory = new MssHistory( GameManager.instance.mssCollection );

        // --- Debug ---
        if( debug ) {
            CrabFile.current.unlocks[SkillTreeUnlocks.Sheleport].unlocked = true;
            for( var i = 0; i < zoneButtons.Length; i++ ) {
                var zone = ( ZoneSelection )i;
                for( var j = 0; j < GetZoneMssCount( zone ); j++ ) {
                    if( !mssHistory[i][j] ) {
                        mssHistory[i][j] = true;
                    }
                }
            }
            return;
        }
        // --- Else Save ---
        for( var i = 0; i < zoneButtons.Length; i++ ) {
            var zone = ( ZoneSelection )i;
            for( var j = 0; j < GetZoneMssCount( zone ); j++ ) {

                // check collected?
                bool unlocked = CrabFile.current.inventoryData.HasItem( GetMss( zone, j ) );

                if( !mssHistory[i][j] ) {
                    mssHistory[i][j] = unlocked;
                }
            }
        }
    }

    public void SetLocationButtonsActive()
    {
        for( var i = 0; i < zoneButtons.Length; i++ ) {
            bool isUnlocked = mssHistory[i].Contains( true );
            zoneButtons[i].gameObject.SetActive( isUnlocked );
            if (isUnlocked)
            {
                MSSZoneButton mssZoneButton = zoneButtons[i] as MSSZoneButton;
                var zone = mssZoneButton.zoneSelection;
                if (i == 0)
                {
                    SetShopsToNotify(zone, shopsToNotify);
                    mssZoneButton.EnableShopIndicators(shopsToNotify);
                }
                else
                    mssZoneButton.DisableAllShopIndicators();
                
            }
        }
    }

    List<ShopDataBase> shopsToNotify = new List<ShopDataBase>();
    
    private void SetShopsToNotify(ZoneSelection zone, List<ShopDataBase> list)
    {
        list.Clear();
        for (int i = 0; i < mssHistory[((int) zone)].Count; i++)
        {
            if (mssHistory[(int)zone][i])
            {
                SetShopsToNotify(zone, i, list, false);
            }
        }
    }

    private void SetShopsToNotify(ZoneSelection zone, int mssIndex, List<ShopDataBase> list, bool clearFirst = true)
    {
        var mss = GetMss( zone, mssIndex );

        if (clearFirst)
            list.Clear();
        if (mss.notifiableShops != null && mss.notifiableShops.Length > 0)
        {
            for (int i = 0; i < mss.notifiableShops.Length; i++)
            {
                var shop = mss.notifiableShops[i];
                if (shop != null && shop.UpdateAndCheckAffordability())
                {
                    list.Add(shop);
                }
            }
        }
    }

    public void SetMssButtonsActive( ZoneSelection zone, int i )
    {
        // not above current list count
		if( i < mssHistory[( int )zone].Count ) {
            var isActive = mssHistory[( int )zone][i];
            mssButtons[i].gameObject.SetActive( isActive );

            mssButtons[i].label.text = LocalizedText.GetText( GameManager.instance.mssCollection[zone][mssButtons[i].index].GetNameIndex(), true );

            if (isActive)
            {
                if (zone == ZoneSelection.QuickTravel)
                {
                    SetShopsToNotify(currentSelection, i, shopsToNotify);
                    
                    mssButtons[i].EnableShopIndicators(shopsToNotify);
                }
                else mssButtons[i].DisableAllShopIndicators();
            }
        }
        // above current list count
        else {
            mssButtons[i].gameObject.SetActive( false );
        }
    }

    protected override MenuWindow OpenWindow()
    {
        GetKnownLocations( isDebug );
        SetLocationButtonsActive();
        var firstActive = zoneButtonList.FindFirstActive();
        if( firstActive ) {
            SetStartingSelectedObject( firstActive.GetComponent<Button>() );
            firstActive.GetComponent<MSSZoneButton>().SelectZone();
        }
        return base.OpenWindow();
    }

    protected override IEnumerator CustomCloseRoutine()
    {
        isDebug = false;
        return base.CustomCloseRoutine();
    }

    #endregion

    #region GETTER

    public enum ZoneSelection
    {
        QuickTravel,
        TheShallows,
        NewCarcinia,
        OpenOcean,
        TheExpiredGrove,
        Scuttleport,
        PinBarge,
        TheUnfathom,
        TheBleachedCity,
        TrashIsland,
        MAX
    }

    [ Serializable ]
    public class MssHistory
    {
        public List<bool> this[ int i ] {
            get {
                switch( i ) {
                    case 0:  return important;
                    case 1:  return shallows;
                    case 2:  return newCarcinia;
                    case 3:  return openOcean;
                    case 4:  return expiredGrove;
                    case 5:  return scuttleport;
                    case 6:  return pinBarge;
                    case 7:  return theUnfathom;
                    case 8:  return theBleachedCity;
                    case 9:  return trashIsland;
                    default: return null;
                }
            }
        }

        public MssHistory( MSSCollection collection )
        {
            important        = new List<bool>( new bool[collection.QuickTravel.Length] );
            shallows         = new List<bool>( new bool[collection.TheShallows.Length] );
            newCarcinia      = new List<bool>( new bool[collection.NewCarcinia.Length] );
            openOcean        = new List<bool>( new bool[collection.OpenOcean.Length] );
            expiredGrove     = new List<bool>( new bool[collection.TheExpiredGrove.Length] );
            scuttleport      = new List<bool>( new bool[collection.Scuttleport.Length] );
            pinBarge         = new List<bool>( new bool[collection.PinBarge.Length] );
            theUnfathom      = new List<bool>( new bool[collection.TheUnfathom.Length] );
            theBleachedCity  = new List<bool>( new bool[collection.TheBleachedCity.Length] );
            trashIsland      = new List<bool>( new bool[collection.TrashIsland.Length] );
        }

        public List<bool> important   = new List<bool>();
        public List<bool> shallows    = new List<bool>();
        public List<bool> newCarcinia = new List<bool>();
        public List<bool> openOcean   = new List<bool>();
        public List<bool> expiredGrove = new List<bool>();
        public List<bool> scuttleport = new List<bool>();
        public List<bool> pinBarge    = new List<bool>();
        public List<bool> theUnfathom = new List<bool>();
        public List<bool> theBleachedCity = new List<bool>();
        public List<bool> trashIsland = new List<bool>();
    }

	public int GetZoneMssCount( ZoneSelection zone )
	{
		switch( zone ) {
		case ZoneSelection.QuickTravel:     return GameManager.instance.mssCollection.QuickTravel.Length;
		case ZoneSelection.TheShallows:     return GameManager.instance.mssCollection.TheShallows.Length;
		case ZoneSelection.OpenOcean:       return GameManager.instance.mssCollection.OpenOcean.Length;
		case ZoneSelection.NewCarcinia:     return GameManager.instance.mssCollection.NewCarcinia.Length;
		case ZoneSelection.TheExpiredGrove: return GameManager.instance.mssCollection.TheExpiredGrove.Length;
		case ZoneSelection.Scuttleport:     return GameManager.instance.mssCollection.Scuttleport.Length;
        case ZoneSelection.PinBarge:        return GameManager.instance.mssCollection.PinBarge.Length;
        case ZoneSelection.TheUnfathom:     return GameManager.instance.mssCollection.TheUnfathom.Length;
        case ZoneSelection.TheBleachedCity: return GameManager.instance.mssCollection.TheBleachedCity.Length;
        case ZoneSelection.TrashIsland:     return GameManager.instance.mssCollection.TrashIsland.Length;
        default:                            throw new ArgumentOutOfRangeException( nameof( zone ), zone, null );
        }
    }

	public MSSCollectable GetMss( ZoneSelection zone, int index )
	{
		MSSCollectable mss = ScriptableObject.CreateInstance<MSSCollectable>();
		switch( zone ) {
		case ZoneSelection.QuickTravel:     mss = GameManager.instance.mssCollection.QuickTravel[index];     break;
		case ZoneSelection.TheShallows:     mss = GameManager.instance.mssCollection.TheShallows[index];     break;
		case ZoneSelection.OpenOcean:       mss = GameManager.instance.mssCollection.OpenOcean[index];       break;
		case ZoneSelection.NewCarcinia:     mss = GameManager.instance.mssCollection.NewCarcinia[index];     break;
		case ZoneSelection.TheExpiredGrove: mss = GameManager.instance.mssCollection.TheExpiredGrove[index]; break;
		case ZoneSelection.Scuttleport:     mss = GameManager.instance.mssCollection.Scuttleport[index];     break;
        case ZoneSelection.PinBarge:        mss = GameManager.instance.mssCollection.PinBarge[index];        break;
        case ZoneSelection.TheUnfathom:     mss = GameManager.instance.mssCollection.TheUnfathom[index];     break;
        case ZoneSelection.TheBleachedCity: mss = GameManager.instance.mssCollection.TheBleachedCity[index]; break;
        case ZoneSelection.TrashIsland:     mss = GameManager.instance.mssCollection.TrashIsland[index];     break;
        default:                            throw new ArgumentOutOfRangeException( nameof( zone ), zone, null );
        }
        return mss;
    }

	public static MSSCollectable GetMss( Level zone, int index )
	{
		MSSCollectable mss = ScriptableObject.CreateInstance<MSSCollectable>();
		switch( zone ) {
		case Level.TheShallows:     mss = GameManager.instance.mssCollection.TheShallows[index];     break;
		case Level.TheOpenOcean:    mss = GameManager.instance.mssCollection.OpenOcean[index];       break;
		case Level.NewCarcinia:     mss = GameManager.instance.mssCollection.NewCarcinia[index];     break;
		case Level.TheExpiredGrove: mss = GameManager.instance.mssCollection.TheExpiredGrove[index]; break;
		case Level.Scuttleport:     mss = GameManager.instance.mssCollection.Scuttleport[index];     break;
        case Level.PinBarge:        mss = GameManager.instance.mssCollection.PinBarge[index];        break;
        case Level.TheUnfathom:     mss = GameManager.instance.mssCollection.TheUnfathom[index];     break;
        case Level.TheBleachedCity: mss = GameManager.instance.mssCollection.TheBleachedCity[index]; break;
        case Level.TrashIsland:     mss = GameManager.instance.mssCollection.TrashIsland[index];     break;
        default:                    throw new ArgumentOutOfRangeException( nameof( zone ), zone, null );
        }
        return mss;
    }

    #endregion
    protected override void UpdateClose()
    {
        if( !closing && closePressed ) {
            // --- Back from Detailed MSS ---
            if( ReInput.players.GetPlayer( 0 ).GetButtonDown( "Pause" ) ) {
                TryOpenPrevious();
                Close( true );
                return;
            }
            // --- Back to zone list ---
            if( mssButtons.Any( z => z.gameObject == GUIManager.instance.joystickSelectedElement ) && previousZoneButton != null ) {
                GUIManager.instance.SetSelectedObject( previousZoneButton );
                return;
            }
            // --- Close Entirely ---
            TryOpenPrevious();
            Close();
        }
    }
}
