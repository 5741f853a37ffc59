/*
 * Runs the spoiler shop screen: Init merges the first three database groups into one combined list
 * shown as group 0, builds NGUI grid rows for the chosen group and tracks the selected spoiler id.
 * Selecting a row reports it through the change handler. It also loads that spoiler's length and
 * height adjustments onto the two scroll bars; these are 0..1 scroll values kept in parallel
 * id/info cache lists. UpdatePercents turns the bar values into signed percent labels, writes them
 * back into the current cache entry and reports them through the size handler. SetSystemLabels
 * must run before Init, which reads its labels, and Unload resets the state so Init can run again.
 */
using UnityEngine;
using System.Collections.Generic;
using KGFUtils.Settings;

public class SpoilersInterfaceController : MonoBehaviour
{
    public GarageInterfaceController InterfaceControl;
    public GameObject Root;
    public UIDraggablePanel RootDragPanel;
    public GameObject ParametersRoot;
    public UILabel OldSpoilerLabel;
    public UILabel CurSetNameLabel;
    public UILabel LengthPercent, HeightPercent;
    public UIScrollBar HeightScrollBar;
    public UIScrollBar LengthScrollBar;
    public UIScrollBar MainScrollBar;
    public UIGrid ListGrid;
    public GameObject	 ItemPatternGO;
    public GameObject SellSpoilerButton, OldSpoilerButton, OldSpoilerTitle;

    [HideInInspector]
    public SpoilerGroup[] SP_Database;
    [HideInInspector]
    public int CurrentCameraPos;

    public SpoilerInfo BoughtSpoiler;

    private SpoilerInfo[] AllSpoilers;
    /// <summary>
    /// List id shown: 0 is the combined list, 1..3 are single groups.
    /// </summary>
    private int CurrentGroupId;
    private GameObject[] CurrentListObjs;
    /// <summary>
    /// Spoiler ids in the same order as the rows in CurrentListObjs, so an id's index is its row
    /// index.
    /// </summary>
    private List<int> CurListIDs;
    /// <summary>
    /// -1 means nothing is selected.
    /// </summary>
    private int SelectedId;
    /// <summary>
    /// Row background tints: index 0 for normal rows, index 1 for the selected row.
    /// </summary>
    private Color[] ItemColors;
    private DelegateVoidOneInt BuyHandler;
    private DelegateVoidNoParams SellHandler;
    private DelegateVoidOneInt ChangeSpoilerHandler;
    private DelegateVoidTwoInt ChangeSpoilerSizeHandler;
    /// <summary>
    /// Parallel to CachedSpoilersInfo. The infos are the same objects held in AllSpoilers, so
    /// adjustments written to them stay on those entries.
    /// </summary>
    private List<int> CachedSpoilersIds;
    private List<SpoilerInfo> CachedSpoilersInfo;
    /// <summary>
    /// Index into the cache lists of the spoiler being edited, or -1.
    /// </summary>
    private int CurrentCachePos;
    private bool AlreadyInit;
    public UILabel[] TopLabels;
    public UILabel[] ButtonsLabels;
    private float PressedArrowTime;
    private bool PressedArrowCycle;
    /// <summary>
    /// -1 when no slider arrow is held, otherwise one of the codes handled by DoSliderStep.
    /// </summary>
    private int CurrentPressedArrow = -1;

    private string[] SystemLabels;

    /// <summary>
    /// Stretches the UI panel while the screen is hidden. When shown, the parameter block appears
    /// only with a selection and the old-spoiler buttons only once a spoiler is bought. The
    /// template row is hidden last so it never shows as a list item.
    /// </summary>
    public void VisibleRoot( bool _visible )
	{
        InterfaceControl.StretchUIPanel( !_visible );
		Root.SetActiveRecursively( _visible );
        if( !_visible )
        {
            SetVisibilityParameters( false );
            SetVisiblityOldSpoilerSector( false );
        }
        else
        {
            SetVisibilityParameters( SelectedId != -1 );
            SetVisiblityOldSpoilerSector( BoughtSpoiler != null );
        }
        ItemPatternGO.SetActiveRecursively( false );
	}

    public void Init( SpoilerGroup[] _sp_db, DelegateVoidOneInt _handler, DelegateVoidTwoInt _size_handler,
                     DelegateVoidOneInt _buy_handler, DelegateVoidNoParams _sell_handler )
	{        
        // Repeated calls do nothing until Unload clears the flag.
        if( !AlreadyInit )
        {
            SelectedId = -1;
            CurrentGroupId = 0;
            ItemColors = new Color[] { new Color( 1, 1, 1, 0.58f ), new Color( 0.1f, 0.66f, 0f, 0.58f ) };

            SP_Database = _sp_db;
            BuyHandler = _buy_handler;
            SellHandler = _sell_handler;
            ChangeSpoilerHandler = _handler;
            ChangeSpoilerSizeHandler = _size_handler;
            CachedSpoilersIds = new List<int>();
            CachedSpoilersInfo = new List<SpoilerInfo>();
            CurrentCachePos = -1;
            CurrentCameraPos = 2;
            CurrentPressedArrow = -1;
            PressedArrowTime = 0;
            PressedArrowCycle = false;
            BoughtSpoiler = null;
            AlreadyInit = true;
            OldSpoilerLabel.text = SystemLabels[0];

            // Requires at least three groups; only these three are merged into AllSpoilers, in
            // group order.
            SpoilerInfo[] first = SP_Database[0].SpList;
            SpoilerInfo[] second = SP_Database[1].SpList;
            SpoilerInfo[] third = SP_Database[2].SpList;
            int fstLen = first.Length, sndLen = second.Length, trdLen = third.Length;
            AllSpoilers = new SpoilerInfo[fstLen + sndLen + trdLen];            
            System.Array.Copy( first, AllSpoilers, fstLen );
            System.Array.Copy( second, 0, AllSpoilers, fstLen, sndLen );
            System.Array.Copy( third, 0, AllSpoilers, fstLen + sndLen, trdLen );

            // BuildList(0) reads AllSpoilers, so it must come after the merge above.
            VisibleRoot( true );
            BuildList( 0 );
            UpdateSpSetName();
            UpdatePercents();
        }
	}

    public void SetSystemLabels( string[] _system )
    {
        SystemLabels = _system;
    }

    /// <summary>
    /// Neither array may be longer than the matching TopLabels or ButtonsLabels array.
    /// </summary>
    public void SetTopLabelsAndButtons( string[] _labels, string[] _buttons )
    {
        for( int i = 0; i < _labels.Length; i++ )
            TopLabels[ i ].text = _labels[ i ];
        for( int i = 0; i < _buttons.Length; i++ )
            ButtonsLabels[ i ].text = _buttons[ i ];
    }

	public void  Unload() 
	{
        SelectedId = -1;
        CurrentGroupId = 0;
        CachedSpoilersIds = new List<int>();
        CachedSpoilersInfo = new List<SpoilerInfo>();
        BuyHandler = null;
        ChangeSpoilerHandler = null;
        ChangeSpoilerSizeHandler = null;
        CurrentCachePos = -1;
        CurrentCameraPos = 2;
        BoughtSpoiler = null;
        AlreadyInit = false;
        AllSpoilers = null;
        ClearList();  
		VisibleRoot( false );
	}

    public void SetVisiblityOldSpoilerSector( bool _visible )
    {
        OldSpoilerButton.SetActiveRecursively( _visible );
        SellSpoilerButton.SetActiveRecursively( _visible );
    }

    /// <summary>
    /// When not forced, stores the given object and turns its stored adjustments into scroll values
    /// in place: v * 2 + 0.5, so 0.1 becomes 0.7 and -0.25 becomes 0. The forced path reuses
    /// BoughtSpoiler, which is already converted, so the conversion is not applied twice.
    /// </summary>
    public void SetBoughtSpoiler( SpoilerInfo _bought_sp, bool _forced )
    {
        if( !_forced )
        {            
            BoughtSpoiler = _bought_sp;
            BoughtSpoiler.LengthAdjust = (_bought_sp.LengthAdjust * 2) + 0.5f;
            BoughtSpoiler.HeightAdjust = (_bought_sp.HeightAdjust * 2) + 0.5f;
        }
        // Shows the group that holds this spoiler; GroupID + 1 is its list id. The bought
        // adjustments are then copied onto the database entry, which is cached and selected.
        SpoilerInfo info = GetSpoilerInfo( _bought_sp.ResId );
        // Set spoiler`s set and adjust for bought spoiler
        SpoilersSwitchSet( info.GroupID + 1 );
        OldSpoilerLabel.text = info.Name;
        info.LengthAdjust = BoughtSpoiler.LengthAdjust;
        info.HeightAdjust = BoughtSpoiler.HeightAdjust;
        CachedSpoilersIds.Add( info.ResId );
        CachedSpoilersInfo.Add( info );        
        // ItemReleaseHandler acts only when this id is not already selected. SetCachedPercents
        // then puts whatever entry CurrentCachePos points at onto the bars.
        ItemReleaseHandler( info.ResId );
        SetCachedPercents();
        SetVisiblityOldSpoilerSector( true );
    }

	/// <summary>
	/// Destroys the rows of the current list. The arrays themselves are replaced on the next
	/// BuildList.
	/// </summary>
	public void  ClearList() 
	{
        for( int i = 0; i < CurrentListObjs.Length; i++ )
            NGUITools.Destroy( CurrentListObjs[ i ] );
	}

    /// <summary>
    /// Rebuilds rows for list id _group. Callers that switch lists run ClearList first so old rows
    /// do not stay in the grid.
    /// </summary>
    public void BuildList( int _group )
    {
        CurrentGroupId = _group;
        SpoilerInfo[] list;
        if( _group == 0 )
            list = AllSpoilers;
        else
            list = SP_Database[ _group - 1 ].SpList;
        int len = list.Length;
        CurrentListObjs = new GameObject[ len ];
        CurListIDs = new List<int>( len );
        
        for( int i = 0; i < list.Length; i++ )
        {
            SpoilerInfo sp = list[ i ];
            CurrentListObjs[ i ] = CreateGridItem( sp.ResId, sp.Name, sp.Price );
            CurListIDs.Add( sp.ResId );
        }        
        // CreateGridItem activates the template to clone it, so it is switched off again after the
        // loop.
        ItemPatternGO.SetActiveRecursively( false );
        RootDragPanel.ResetPosition();
        ListGrid.Reposition();

        // Keeps the selection only if it is in the new list. For example, a spoiler picked in
        // group 2 survives a switch to list 0, but is deselected after a switch to group 1.
        SetVisibilityParameters( false );
        if( SelectedId != -1 )
        {
            int index = CurListIDs.IndexOf( SelectedId );
            if (index != -1)
            {
                SetGridItemActive( index, true );
                SetVisibilityParameters( true );
            }
            else
                SelectedId = -1;
        }
    }
    
    /// <summary>
    /// The template is activated first so the clone starts active. The row's name carries the
    /// spoiler id as text.
    /// </summary>
    public GameObject CreateGridItem( int _id, string _name, float _price )
    {
        ItemPatternGO.SetActiveRecursively( true );
        GameObject item = NGUITools.AddChild( ListGrid.gameObject, ItemPatternGO );
        UILabel name = item.transform.FindChild( "Name" ).GetComponent< UILabel >();
        UILabel price = item.transform.FindChild( "Price" ).GetComponent< UILabel >();
        item.transform.localScale = new Vector3( 1, 1, 1 );
        item.name = _id.ToString();
        name.text = _name;
        price.text = ReturnFormat.Money( _price );
        return item;
    }

    /// <summary>
    /// On a first visit the spoiler is cached with centred bars (0.5, shown as 0%). A later visit
    /// restores its cached values. CurrentCachePos is set before UpdatePercents so the bar values
    /// are written into the right entry.
    /// </summary>
    public void ItemReleaseHandler( int _spoiler_id )
    {
        if( SelectedId != _spoiler_id )
        {            
            if( SelectedId != -1 )
            {
                int old_selected_index = CurListIDs.IndexOf( SelectedId );
                SetGridItemActive( old_selected_index, false );
            }
            int selected_index = CurListIDs.IndexOf( _spoiler_id );
            SelectedId = _spoiler_id;
            SetGridItemActive( selected_index, true );
            ChangeSpoilerHandler( _spoiler_id );
            SetVisibilityParameters( true );

            SpoilerInfo spoiler_info;
            int index = CachedSpoilersIds.IndexOf( _spoiler_id );
            if( index != -1 )
            {
                spoiler_info = CachedSpoilersInfo[ index ];
                CurrentCachePos = index;
                SetCachedPercents();
                UpdatePercents();
            }
            else
            {
                spoiler_info = GetSpoilerInfo( _spoiler_id );
                CachedSpoilersIds.Add( _spoiler_id );
                CachedSpoilersInfo.Add( spoiler_info );
                CurrentCachePos = CachedSpoilersIds.Count - 1;                
                // Centring the bars before UpdatePercents makes a newly visited spoiler start at
                // 0% and store 0.5 for both values.
                NullPercents();
                UpdatePercents();                
            }
        }
    }

    /// <summary>
    /// Linear search of the combined list; returns null when no spoiler has that id.
    /// </summary>
    public SpoilerInfo GetSpoilerInfo( int _res_id )
    {
        for( int i = 0; i < AllSpoilers.Length; i++ )
            if( AllSpoilers[ i ].ResId == _res_id )
                return AllSpoilers[ i ];
        return null;
    }

    public void SetVisibilityParameters( bool _visible )
    {
        ParametersRoot.SetActiveRecursively( _visible );
    }

    public void SetGridItemActive( int _index, bool _selected )
    {
        UISprite sprite = ( CurrentListObjs[ _index ].transform.FindChild( "Background" ) ).GetComponent< UISprite >();        
        sprite.color = ItemColors[ _selected ? 1 : 0 ];        
    }

    public void NullPercents()
    {
        LengthScrollBar.scrollValue = 0.5f;
        HeightScrollBar.scrollValue = 0.5f;
    }

    public void SetCachedPercents()
    {
        SpoilerInfo info = CachedSpoilersInfo[ CurrentCachePos ];
        LengthScrollBar.scrollValue = info.LengthAdjust;
        HeightScrollBar.scrollValue = info.HeightAdjust;        
    }

    /// <summary>
    /// While an arrow is held, the first repeat step comes after 0.5 s and later steps every 0.1 s.
    /// </summary>
    private void Update()
    {
        if( CurrentPressedArrow != -1 )
        {
            PressedArrowTime += Time.deltaTime;
            if( !PressedArrowCycle )
            {
                if( PressedArrowTime > 0.5f )
                {
				
                    DoSliderStep();
                    PressedArrowCycle = true;
                    PressedArrowTime = 0;
                }
            }
            else
            {
                if( PressedArrowTime > 0.1f )
                {
				
                    DoSliderStep();
                    PressedArrowTime = 0;
                }
            }
        }
    }
	
    /// <summary>
    /// Passing the code that is already held makes one last step in that direction and stops. The
    /// step runs before the code is cleared. Passing a new code starts holding it and restarts the
    /// timing.
    /// </summary>
    public void SetPressSliderArrows( int _arr_code )
    {
        if( CurrentPressedArrow == _arr_code )
        {
            DoSliderStep();
            CurrentPressedArrow = -1;
        }
        else
            CurrentPressedArrow = _arr_code;
        PressedArrowTime = 0;
        PressedArrowCycle = false;
    }

    private float RangeValue( float _v )
    {
        return Mathf.Clamp( _v, 0, 1 );
    }

    /// <summary>
    /// Codes: 0 shortens, 1 lowers, 2 lengthens, 3 raises. A 0.02 scroll step is one percent point,
    /// since percent = (v - 0.5) * 50.
    /// </summary>
    public void DoSliderStep()
    {
        float len = LengthScrollBar.scrollValue;
        float hgt = HeightScrollBar.scrollValue;       
        float one_pixel_step = 0.02f;
        switch( CurrentPressedArrow )
        {
            case 0: LengthScrollBar.scrollValue = RangeValue( len - one_pixel_step ); break;
            case 1: HeightScrollBar.scrollValue = RangeValue( hgt - one_pixel_step ); break;
            case 2: LengthScrollBar.scrollValue = RangeValue( len + one_pixel_step ); break;
            case 3: HeightScrollBar.scrollValue = RangeValue( hgt + one_pixel_step ); break;
        }
        UpdatePercents();
    }

    /// <summary>
    /// Example: length 0.7 gives +10% and height 0.48 gives -1%, each rounded to the nearest whole percent.
    /// Both raw values are stored in the current cache entry, and the whole percents go to the size
    /// handler.
    /// </summary>
    public void UpdatePercents()
    {
        float len = LengthScrollBar.scrollValue;
        float hgt = HeightScrollBar.scrollValue;
        int len_calibr = Mathf.RoundToInt( ConvertScrollValueToPercents( len ) );
        int hgt_calibr = Mathf.RoundToInt( ConvertScrollValueToPercents( hgt ) );

        if( CurrentCachePos != -1 )
        {
            SpoilerInfo info = CachedSpoilersInfo[ CurrentCachePos ];
            info.LengthAdjust = len;
            info.HeightAdjust = hgt;
        }

        // Zero shows as "0%". Positive values get "+", and negative values already carry their
        // minus sign.
        LengthPercent.text = ( len_calibr != 0 ? ( len_calibr >= 0 ? "+" : string.Empty ) : string.Empty ) + len_calibr.ToString() + "%";
        HeightPercent.text = ( hgt_calibr != 0 ? ( hgt_calibr >= 0 ? "+" : string.Empty ) : string.Empty ) + hgt_calibr.ToString() + "%";

        ChangeSpoilerSizeHandler.Invoke( len_calibr, hgt_calibr );
    }

    /// <summary>
    /// Maps 0..1 to -25..+25: 0 becomes -25, 0.5 becomes 0, and 0.7 becomes 10.
    /// </summary>
    private float ConvertScrollValueToPercents( float _s_value )
    {
        _s_value -= 0.5f;
        return _s_value * 2 * 25;
    }

    public void SpoilersSell()
    {
        SellHandler.Invoke();
    }

	/// <summary>
	/// Sets the list id, replaces the rows and updates the set name, in that order.
	/// </summary>
	public void SpoilersSwitchSet( int _group_id )
	{
        CurrentGroupId = _group_id;
		ClearList();
		BuildList( CurrentGroupId );
        UpdateSpSetName();
	}

	public void SpoilersSwitchSetLeft()
	{
        // Cycles through list ids 0..3, wrapping from 0 to 3.
        int new_id = CurrentGroupId - 1;
        if( new_id < 0 )
            new_id = 3;
		SpoilersSwitchSet( new_id );
	}

	public void SpoilersSwitchSetRight()
	{
        int new_id = CurrentGroupId + 1;
        if( new_id > 3 )
            new_id = 0;
		SpoilersSwitchSet( new_id );
	}

    public void UpdateSpSetName()
    {
        // List 0 takes its title from SystemLabels[1]; the other lists use the group's own name.
        CurSetNameLabel.text = CurrentGroupId == 0 ? SystemLabels[ 1 ] : SP_Database[ CurrentGroupId - 1 ].Name;
    }

    public SpoilerInfo GetCurrentSpoilerInfo()
    {
        return CachedSpoilersInfo[ CurrentCachePos ];
    }

	public void SpoilersBuy()
    {
        SpoilerInfo info = CachedSpoilersInfo[ CurrentCachePos ];

        // Uses exact float equality. An unchanged bought spoiler sends -1 and anything else sends
        // 1.
        if( BoughtSpoiler != null && info.ResId == BoughtSpoiler.ResId && info.HeightAdjust == BoughtSpoiler.HeightAdjust &&
           info.LengthAdjust == BoughtSpoiler.LengthAdjust )
        {
            // Uninstall handler
            BuyHandler.Invoke( -1 );
        }
        else
        {
            // Buy handler
            BuyHandler.Invoke( 1 );
        }
	}
    
	public void SpoilersChangeCamera()
	{
		// Cycles camera positions 2, 3, 4 and back to 2.
		if( ++CurrentCameraPos > 4 )
			CurrentCameraPos = 2;
        CreateMenu.ChangeCameraPosition( CurrentCameraPos );
	}

    public void SpoilersReturnOld()
    {
        // Forced, so the stored values, already converted, are reused as they are.
        if( BoughtSpoiler != null )
            SetBoughtSpoiler( BoughtSpoiler, true );
    }

}
