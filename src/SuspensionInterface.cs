/*
 * Runs the suspension tuning screen. Two 0..1 scroll bars set ride height and centre-of-mass
 * offset, and UpdatePercents turns them into centimetre and percent labels. It also stores the raw
 * values in BoughtSuspension and reports them through the change handler. Init takes the installed
 * suspension, which may be null, plus the height limits, places the bars at the installed values
 * and fills the old-values label; SetSystemLabels must run first because labels are formatted from
 * it. Holding an arrow repeats steps after 0.5 s, then every 0.1 s.
 */
using UnityEngine;
using KGFUtils.Settings;

public class SuspensionInterface : MonoBehaviour
{
    public GarageInterfaceController InterfaceControl;
    public GameObject Root;
    public UILabel OldParametersLabel;
    public UILabel PriceLabel;
    public UILabel SuspensionDistLabel, MassPointLabel;
    public UIScrollBar SuspDistScrollBar;
    public UIScrollBar MassPointScrollBar;
    [HideInInspector]
    public int CurrentCameraPos;
    public SuspensionInfo OldSuspension;
    public SuspensionInfo BoughtSuspension;
    public UILabel[] TopLabels;
    public UILabel[] ButtonsLabels;

    private string[] SystemLabels;
    private DelegateVoidOneInt BuyHandler;
    private DelegateVoidNoParams StockHandler;
    private DelegateVoidTwoFloat ChangeSuspensionHandler;
    /// <summary>
    /// Scales ConvertDist applies below and above the bar's middle.
    /// </summary>
    private float MinLimit, MaxLimit;
    private bool AlreadyInit;
    private float PressedArrowTime;
    private bool PressedArrowCycle;
    private int CurrentPressedArrow = -1;

    public void VisibleRoot( bool _visible )
	{
        InterfaceControl.StretchUIPanel( !_visible );
        Root.SetActiveRecursively( _visible );
	}

    public void Init( SuspensionInfo _old_suspension, SuspensionLimits _limits, DelegateVoidOneInt _buy_handler,
                     DelegateVoidNoParams _stock_handler, DelegateVoidTwoFloat _change_handler )
	{
        if( !AlreadyInit )
        {
            BuyHandler = _buy_handler;
            StockHandler = _stock_handler;
            ChangeSuspensionHandler = _change_handler;
            CurrentCameraPos = 8;
            CurrentPressedArrow = -1;
            PressedArrowTime = 0;
            PressedArrowCycle = false;
            OldSuspension = _old_suspension;
            BoughtSuspension = new SuspensionInfo();
            MinLimit = _limits.MinDistance;
            MaxLimit = _limits.MaxDistance;
            AlreadyInit = true;

            // With no installed suspension the bars keep their current positions.
            if( OldSuspension != null )
            {
                SuspDistScrollBar.scrollValue = OldSuspension.SuspensionDistance;
                MassPointScrollBar.scrollValue = OldSuspension.MassPointPercent;
            }

            UpdateOldInfoLabels();
            VisibleRoot( true );
            UpdatePercents();
        }
	}

    public void SetSystemLabels( string[] _system )
    {
        SystemLabels = _system;
    }

    public void SetTopLabelsAndButtons( string[] _labels, string[] _buttons )
    {
        for( int i = 0; i < _labels.Length; i++ )
            TopLabels[ i ].text = _labels[ i ];
        for( int i = 0; i < _buttons.Length; i++ )
            ButtonsLabels[ i ].text = _buttons[ i ];
    }

    public void SetPriceLabel( string _price )
    {
        PriceLabel.text = _price;
    }

	/// <summary>
	/// NullPercents runs before BoughtSuspension is cleared because it calls UpdatePercents, which
	/// writes into it; Init creates a new one before the screen is used again.
	/// </summary>
	public void  Unload()
	{
        CurrentCameraPos = 8;
        AlreadyInit = false;
        VisibleRoot( false );
        NullPercents();
        BoughtSuspension = null;
	}

    public void NullPercents()
    {
        MassPointScrollBar.scrollValue = 0.5f;
        SuspDistScrollBar.scrollValue = 0.5f;		
        UpdatePercents();
    }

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
    /// Passing the held code again makes one final step and stops; any other code starts holding
    /// it.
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
    /// Codes: 0 and 2 move the mass bar by 0.01 (two percent points), and 1 and 3 move the height
    /// bar by 0.04.
    /// </summary>
    public void DoSliderStep()
    {
        float mass = MassPointScrollBar.scrollValue;
        float dist = SuspDistScrollBar.scrollValue;
        float one_pixel_step = 0.04f;
        switch( CurrentPressedArrow )
        {
            case 0: MassPointScrollBar.scrollValue = RangeValue( mass - ( one_pixel_step / 4 ) ); break;
            case 1: SuspDistScrollBar.scrollValue = RangeValue( dist - one_pixel_step ); break;
            case 2: MassPointScrollBar.scrollValue = RangeValue( mass + ( one_pixel_step / 4 ) ); break;
            case 3: SuspDistScrollBar.scrollValue = RangeValue( dist + one_pixel_step ); break;
        }
        UpdatePercents();
    }

    public void UpdatePercents()
    {
        float mass = MassPointScrollBar.scrollValue;
        float dist = SuspDistScrollBar.scrollValue;        
        float dist_in_meters = ConvertDist( dist );
        int mass_percent = ConvertMass( mass );
        int dist_centimeters = ConvertDistToInt( dist_in_meters );

        // SystemLabels[0] holds a {0} placeholder for the centimetre value.
        SuspensionDistLabel.text = ( dist_centimeters >= 0 ? "+" : string.Empty ) +
                                    string.Format( SystemLabels[ 0 ], dist_centimeters.ToString() );
        MassPointLabel.text = ( mass_percent >= 0 ? "+" : string.Empty ) + mass_percent.ToString() + "%";
        BoughtSuspension.SuspensionDistance = dist;
        BoughtSuspension.MassPointPercent = mass;
        ChangeSuspensionHandler.Invoke( dist, mass );
    }

    /// <summary>
    /// Below the middle the result is (0.5 - v) * 2 * MinLimit; above it is (v - 0.5) * 2 *
    /// MaxLimit. For example, v = 0.75 with MaxLimit 0.1 gives 0.05, which ConvertDistToInt shows
    /// as 5 cm. v = 0 gives MinLimit itself.
    /// </summary>
    private float ConvertDist( float _s_value )
    {
        _s_value -= 0.5f;
        _s_value *= 0.25f;
        if( _s_value < 0 )
            _s_value = -( _s_value / 0.125f ) * MinLimit;
        else
            _s_value = ( _s_value / 0.125f ) * MaxLimit;
        return _s_value;
    }

    private int ConvertDistToInt( float _value )
    {
        _value *= 100;
        return Mathf.RoundToInt( _value );
    }

    /// <summary>
    /// Maps 0..1 to -100..+100 percent; for example, 0.75 gives 50.
    /// </summary>
    private int ConvertMass( float _s_value )
    {
        return Mathf.RoundToInt( ( _s_value - 0.5f ) * 200 );
    }

    public void UpdateOldInfoLabels()
    {
        if( OldSuspension != null )
        {
            float dist_in_m = ConvertDist( OldSuspension.SuspensionDistance );
            int mass_percent = ConvertMass( OldSuspension.MassPointPercent );
            int dist_in_cm = ConvertDistToInt( dist_in_m );
            string new_dist_label = ( dist_in_cm >= 0 ? "+" : string.Empty ) + dist_in_cm.ToString();
            string new_mass_label = ( mass_percent >= 0 ? "+" : string.Empty ) + mass_percent.ToString();
            // SystemLabels[1] takes the height and mass texts as {0} and {1}; SystemLabels[2] is
            // shown when there is no installed suspension.
            OldParametersLabel.text = string.Format( SystemLabels[ 1 ], new_dist_label, new_mass_label );
        }
        else
            OldParametersLabel.text = SystemLabels[ 2 ];
    }

    public void SuspensionInstall()
    {
        // Uses exact float equality. Values matching the installed suspension send -1, and
        // anything else, including having no installed suspension, sends 1.
        if( OldSuspension != null && BoughtSuspension.SuspensionDistance == OldSuspension.SuspensionDistance &&
            BoughtSuspension.MassPointPercent == OldSuspension.MassPointPercent )
        {
            BuyHandler.Invoke( -1 );
        }
        else
        {
            BuyHandler.Invoke( 1 );
        }
    }

    public void SuspensionReturnStock()
    {
        StockHandler.Invoke();
    }
}
