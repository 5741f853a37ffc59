/*
 * Garage screens' host. ShowSpoilers and ShowSuspension, sent by the menu buttons, open the spoiler
 * shop and the suspension screen for Car: previews go to the car's visual tuning, and buying or
 * removing a part goes to the car's saved tuning in Configuration.
 */
using UnityEngine;
using KGFUtils.Settings;

public class GarageInterfaceController : MonoBehaviour
{
	public bool PanelStretched;
	public AIT_SharedRefs Car;
	public SpoilersInterfaceController Spoilers;
	public SuspensionInterface Suspension;
	public SpoilerGroup[] SpoilerDatabase;
	public string[] SpoilerSystemLabels;
	public string[] SuspensionSystemLabels;

	public void StretchUIPanel(bool _stretch)
	{
		PanelStretched=_stretch;
	}

	public void ShowSpoilers()
	{
		AIT_VisualTuningController VisTun=Car.VisTunC;
		Spoilers.SetSystemLabels(SpoilerSystemLabels);
		Spoilers.Init(SpoilerDatabase,delegate(int _id){
			VisTun.ChangeSpoiler(_id);
			VisTun.ChangeSpoilerMaterial(VisTun.GetCurrentBody().renderer.material);
		},VisTun.ChangeSpoilerScales,BuySpoiler,RemoveSpoiler);
		ShowBoughtSpoiler();
	}

	/// <summary>
	/// The screen converts the spoiler it is given in place, so it gets a copy of the saved one.
	/// </summary>
	private void ShowBoughtSpoiler()
	{
		int index=Configuration.CheckSpoiler(Car.DataC.GeneralData.Name);
		if(index!=-1)
			Spoilers.SetBoughtSpoiler(Copy(Configuration.GetSpoilers(index)),false);
	}

	private static SpoilerInfo Copy(SpoilerInfo _spoiler)
	{
		return new SpoilerInfo(){ResId=_spoiler.ResId,Name=_spoiler.Name,Price=_spoiler.Price,GroupID=_spoiler.GroupID,
			LengthAdjust=_spoiler.LengthAdjust,HeightAdjust=_spoiler.HeightAdjust};
	}

	/// <summary>
	/// 1 saves the edited spoiler with its scroll values turned back into fractions, (v - 0.5) / 2;
	/// -1 uninstalls the saved one.
	/// </summary>
	private void BuySpoiler(int _code)
	{
		if(_code!=1)
		{
			RemoveSpoiler();
			return;
		}
		SpoilerInfo saved=Copy(Spoilers.GetCurrentSpoilerInfo());
		saved.LengthAdjust=(saved.LengthAdjust-0.5f)/2;
		saved.HeightAdjust=(saved.HeightAdjust-0.5f)/2;
		Configuration.GetTuning(Car.DataC.GeneralData.Name).Spoiler=saved;
		ShowBoughtSpoiler();
	}

	private void RemoveSpoiler()
	{
		Configuration.GetTuning(Car.DataC.GeneralData.Name).Spoiler=null;
		Spoilers.BoughtSpoiler=null;
		Spoilers.SetVisiblityOldSpoilerSector(false);
	}

	public void ShowSuspension()
	{
		AIT_VisualTuningController VisTun=Car.VisTunC;
		int index=Configuration.CheckSuspension(Car.DataC.GeneralData.Name);
		Suspension.SetSystemLabels(SuspensionSystemLabels);
		Suspension.Init(index!=-1 ? Configuration.GetSuspensions(index) : null,Car.DataC.GeneralData.Info.SuspLimits,
			BuySuspension,RemoveSuspension,delegate(float _dist,float _mass){
				VisTun.SetSuspensionDistance(_dist);
				VisTun.SetSuspensionMassPoint(_mass);
			});
	}

	/// <summary>
	/// 1 saves the screen's values as the installed suspension; -1 uninstalls it.
	/// </summary>
	private void BuySuspension(int _code)
	{
		SuspensionInfo bought=Suspension.BoughtSuspension;
		SetSuspension(_code!=1 ? null : new SuspensionInfo(){SuspensionDistance=bought.SuspensionDistance,MassPointPercent=bought.MassPointPercent});
	}

	private void RemoveSuspension()
	{
		SetSuspension(null);
	}

	private void SetSuspension(SuspensionInfo _installed)
	{
		Configuration.GetTuning(Car.DataC.GeneralData.Name).Suspension=_installed;
		Suspension.OldSuspension=_installed;
		Suspension.UpdateOldInfoLabels();
	}
}
