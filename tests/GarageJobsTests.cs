/*
 * The garage jobs of the example, then the rules of the spoiler shop and the suspension screen.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts from Scenes.Reset, and most then build the garage with Scenes.GarageScene. They
/// check results through labels, scroll values, row colours, the console or the saved
/// configuration. The pairs they assert fix the scales: distance bar 0 → -6 cm, 0.5 → 0 cm, 1 → +10
/// cm; mass bar 0.51 → +2%, 0 → -100%; spoiler scroll 0.75 ↔ adjust 0.125, 0 ↔ -0.25.
/// </summary>
public class GarageJobsTests
{
	/// <summary>
	/// Colour compared exactly by Row checks, so a row counts as selected only when its background
	/// sprite carries precisely these four components.
	/// </summary>
	static readonly Color Selected = new Color(0.1f, 0.66f, 0f, 0.58f);

	/// <summary>
	/// Reads a list row's background colour through child index, then the child named Background,
	/// then its UISprite. A bad index throws from the child list, and a row without Background
	/// throws a NullReferenceException.
	/// </summary>
	static Color Row(Transform grid, int index)
	{
		return grid.GetChild(index).FindChild("Background").GetComponent<UISprite>().color;
	}

	[Fact]
	public void SliderRelease_Logs()
	{
		Scenes.Reset();
		// Console.Out is process-wide, so it is restored in finally even if the handler throws.
		// Tests run one at a time (see AssemblyInfo), so no other test's output lands in this
		// writer.
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { new GameObject("Slider", typeof(UISliderEventReceiver)).SendMessage("OnRelease"); }
		finally { Console.SetOut(console); }
		// Exactly one line holding the message name is expected, so a second call or extra output
		// fails the test.
		Assert.Equal("OnRelease" + Environment.NewLine, log.ToString());
	}

	[Fact]
	public void RowRelease_SelectsRowAndMountsSpoiler()
	{
		Scenes.Reset();
		GarageInterfaceController garage = Scenes.GarageScene();
		garage.gameObject.SendMessage("ShowSpoilers");
		Transform grid = garage.Spoilers.ListGrid.transform;
		// The release goes to the row's Background child, the object that holds the row sprite, as
		// a click on that row would.
		grid.GetChild(2).FindChild("Background").gameObject.SendMessage("ReleaseItem");
		Assert.Equal(Selected, Row(grid, 2));
		Assert.NotEqual(Selected, Row(grid, 1));
		// Instantiate names copies name + "(Clone)", so the mounted spoiler is looked up by that
		// name. The != test uses Object equality, so a destroyed copy also counts as missing.
		Assert.True(garage.Car.VisTunC.RecursiveFindTransform("sp3(Clone)") != null);
		Assert.True(garage.Spoilers.ParametersRoot.activeSelf);
	}

	[Fact]
	public void ScrollDrag_UpdatesLabelAndRideHeight()
	{
		Scenes.Reset();
		GarageInterfaceController garage = Scenes.GarageScene();
		garage.gameObject.SendMessage("ShowSuspension");
		// The top of the distance bar is +10 cm. The body rises 0.1 units for it, which is 0.01
		// units per cm, matching -6 cm → -0.06 further down.
		garage.Suspension.SuspDistScrollBar.scrollValue = 1;
		garage.Suspension.SuspDistScrollBar.gameObject.SendMessage("OnDrag");
		Assert.Equal("+10 cm", garage.Suspension.SuspensionDistLabel.text);
		Assert.Equal(0.1f, garage.Car.VisTunC.BodyContainer.localPosition.y, 4);
	}

	[Fact]
	public void HeldArrows_RepeatStepsOnTheirBars()
	{
		Scenes.Reset();
		GarageInterfaceController garage = Scenes.GarageScene();
		garage.gameObject.SendMessage("ShowSuspension");
		// Each arrow is held for ten 0.1 s frames, and values carry over from one arrow to the
		// next. So the left arrows take mass to -8% and height to -2 cm, and the right arrows
		// bring both back to +0.
		string[] expected = { "+0 cm, -8%", "-2 cm, -8%", "-2 cm, +0%", "+0 cm, +0%" };
		string[] arrows = { "ArrowLeft", "ArrowLeftDist", "ArrowRight", "ArrowRightDist" };
		for (int i = 0; i < 4; i++)
		{
			// The first OnPress starts the hold and the second ends it. In
			// ArrowName_PicksBarAndDirection, two presses with no frame between still give one
			// step.
			GameObject.Find(arrows[i]).SendMessage("OnPress");
			Scenes.Steps(10, 0.1f);
			GameObject.Find(arrows[i]).SendMessage("OnPress");
			Assert.Equal(expected[i], garage.Suspension.SuspensionDistLabel.text + ", " + garage.Suspension.MassPointLabel.text);
		}
	}

	[Fact]
	public void SpoilerShop_OpenSelectBuySell()
	{
		Scenes.Reset();
		GarageInterfaceController garage = Scenes.GarageScene();
		SpoilersInterfaceController shop = garage.Spoilers;
		garage.gameObject.SendMessage("ShowSpoilers");
		// Opening the shop shows the full list of four rows and collapses the panel. Unloading a
		// screen stretches it again, as the suspension test checks.
		Assert.Equal("All spoilers", shop.CurSetNameLabel.text);
		Assert.Equal(4, shop.ListGrid.transform.childCount);
		Assert.False(garage.PanelStretched);
		shop.ItemReleaseHandler(3);
		// A fresh selection starts both bars at the middle, so both percents read 0%.
		Assert.Equal("0% 0%", shop.LengthPercent.text + " " + shop.HeightPercent.text);
		shop.SpoilersBuy();
		SpoilerInfo saved = Configuration.GetSpoilers(Configuration.CheckSpoiler("Player"));
		Assert.Equal(3, saved.ResId);
		Assert.Equal(0f, saved.LengthAdjust);
		Assert.Equal("Wing", shop.OldSpoilerLabel.text);
		Assert.True(shop.SellSpoilerButton.activeSelf);
		shop.SpoilersSell();
		// -1 from CheckSpoiler means no spoiler is recorded for the player, as after selling. Any
		// other value is an index that GetSpoilers reads.
		Assert.Equal(-1, Configuration.CheckSpoiler("Player"));
		Assert.False(shop.SellSpoilerButton.activeSelf);
	}

	[Fact]
	public void SuspensionScreen_OpenArrowsInstallStock()
	{
		Scenes.Reset();
		GarageInterfaceController garage = Scenes.GarageScene();
		SuspensionInterface susp = garage.Suspension;
		garage.gameObject.SendMessage("ShowSuspension");
		// With nothing installed, the screen opens at the stock label and both bars at the middle.
		Assert.Equal("Stock suspension, +0 cm, +0%", susp.OldParametersLabel.text + ", " + susp.SuspensionDistLabel.text + ", " + susp.MassPointLabel.text);
		// Arrow 3 is held for eight 0.1 s frames, then arrow 2 is tapped once. The expected result
		// is +2 cm and +2%, the mass bar's one step of 0.01 being worth 2%.
		susp.SetPressSliderArrows(3);
		Scenes.Steps(8, 0.1f);
		susp.SetPressSliderArrows(3);
		susp.SetPressSliderArrows(2);
		susp.SetPressSliderArrows(2);
		Assert.Equal("+2 cm, +2%", susp.SuspensionDistLabel.text + ", " + susp.MassPointLabel.text);
		susp.SuspensionInstall();
		Assert.Equal("Height +2 cm, mass +2%", susp.OldParametersLabel.text);
		// Unload hides the screen's root and restores the stretched panel. Reopening reads the
		// installed +2 cm back onto the bar.
		susp.Unload();
		Assert.False(susp.Root.activeSelf);
		Assert.True(garage.PanelStretched);
		garage.gameObject.SendMessage("ShowSuspension");
		Assert.Equal("+2 cm", susp.SuspensionDistLabel.text);
		susp.SuspensionReturnStock();
		Assert.Equal(-1, Configuration.CheckSuspension("Player"));
		Assert.Equal("Stock suspension", susp.OldParametersLabel.text);
	}

	[Theory]
	[InlineData("ArrowLeft", 0.49f, 0.5f)]
	[InlineData("ArrowLeftDist", 0.5f, 0.46f)]
	[InlineData("ArrowRight", 0.51f, 0.5f)]
	[InlineData("ArrowRightDist", 0.5f, 0.54f)]
	public void ArrowName_PicksBarAndDirection(string arrow, float mass, float dist)
	{
		Scenes.Reset();
		GarageInterfaceController garage = Scenes.GarageScene();
		garage.gameObject.SendMessage("ShowSuspension");
		GameObject.Find(arrow).SendMessage("OnPress");
		GameObject.Find(arrow).SendMessage("OnPress");
		// Two presses with no frame between leave exactly one step: 0.01 on the mass bar or 0.04
		// on the distance bar, down for left arrows and up for right ones.
		Assert.Equal(mass, garage.Suspension.MassPointScrollBar.scrollValue, 4);
		Assert.Equal(dist, garage.Suspension.SuspDistScrollBar.scrollValue, 4);
	}

	[Fact]
	public void Suspension_BelowMiddle_UsesMinLimitAndNegativeLabels()
	{
		Scenes.Reset();
		GarageInterfaceController garage = Scenes.GarageScene();
		SuspensionInterface susp = garage.Suspension;
		garage.gameObject.SendMessage("ShowSuspension");
		// Both bars at their bottom give -6 cm and -100%. The range below the middle is shorter
		// than the +10 cm above it, so heights below the middle use their own limit.
		susp.SuspDistScrollBar.scrollValue = 0;
		susp.MassPointScrollBar.scrollValue = 0;
		susp.SuspDistScrollBar.gameObject.SendMessage("OnDrag");
		Assert.Equal("-6 cm, -100%", susp.SuspensionDistLabel.text + ", " + susp.MassPointLabel.text);
		Assert.Equal(-0.06f, garage.Car.VisTunC.BodyContainer.localPosition.y, 4);
		susp.SuspensionInstall();
		Assert.Equal("Height -6 cm, mass -100%", susp.OldParametersLabel.text);
	}

	[Fact]
	public void SuspensionInstall_RemovesOnlyWhenUnchanged()
	{
		Scenes.Reset();
		GarageInterfaceController garage = Scenes.GarageScene();
		SuspensionInterface susp = garage.Suspension;
		garage.gameObject.SendMessage("ShowSuspension");
		// The first install runs with nothing changed. The third install, again with no change
		// since the second, is the one expected to remove the suspension and show stock.
		susp.SuspensionInstall();
		susp.SetPressSliderArrows(2);
		susp.SetPressSliderArrows(2);
		susp.SuspensionInstall();
		SuspensionInfo saved = Configuration.GetSuspensions(Configuration.CheckSuspension("Player"));
		Assert.Equal(0.51f, saved.MassPointPercent, 4);
		susp.SuspensionInstall();
		Assert.Equal(-1, Configuration.CheckSuspension("Player"));
		Assert.Equal("Stock suspension", susp.OldParametersLabel.text);
	}

	[Fact]
	public void SpoilerPercents_OneStepIsOnePercentEachWay()
	{
		Scenes.Reset();
		GarageInterfaceController garage = Scenes.GarageScene();
		SpoilersInterfaceController shop = garage.Spoilers;
		garage.gameObject.SendMessage("ShowSpoilers");
		shop.ItemReleaseHandler(3);
		// Adjust fits (scroll − 0.5) / 2, so 0.52 → 0.01 → +1% and 0.48 → -1%. The spoiler shows
		// length on its local z scale (1.01) and height on y (0.99).
		shop.LengthScrollBar.scrollValue = 0.52f;
		shop.HeightScrollBar.scrollValue = 0.48f;
		shop.UpdatePercents();
		Assert.Equal("+1% -1%", shop.LengthPercent.text + " " + shop.HeightPercent.text);
		Assert.Equal("(1.00, 0.99, 1.01)", garage.Car.VisTunC.RecursiveFindTransform("sp3(Clone)").localScale.ToString());
	}

	[Theory]
	[InlineData(2, "Sport", true)]
	[InlineData(1, "Street", false)]
	public void SetSwitch_KeepsSelectionOnlyIfListHoldsIt(int list, string name, bool kept)
	{
		Scenes.Reset();
		GarageInterfaceController garage = Scenes.GarageScene();
		SpoilersInterfaceController shop = garage.Spoilers;
		garage.gameObject.SendMessage("ShowSpoilers");
		shop.ItemReleaseHandler(3);
		// The Sport list holds the selected item, so the selection survives there as the first
		// row. Street does not hold it, so the parameters hide and no row is marked.
		shop.SpoilersSwitchSet(list);
		Assert.Equal(name, shop.CurSetNameLabel.text);
		Assert.Equal(kept, shop.ParametersRoot.activeSelf);
		Assert.Equal(kept, Row(shop.ListGrid.transform, 0).Equals(Selected));
	}

	[Fact]
	public void SpoilersBuy_RemovesOnlyWhenUnchanged()
	{
		Scenes.Reset();
		GarageInterfaceController garage = Scenes.GarageScene();
		SpoilersInterfaceController shop = garage.Spoilers;
		garage.gameObject.SendMessage("ShowSpoilers");
		shop.ItemReleaseHandler(3);
		shop.SpoilersBuy();
		shop.LengthScrollBar.scrollValue = 0.75f;
		shop.UpdatePercents();
		// Scroll 0.75 is saved as (0.75 − 0.5) / 2 = 0.125. The next buy with nothing changed
		// removes the spoiler and clears BoughtSpoiler.
		shop.SpoilersBuy();
		Assert.Equal(0.125f, Configuration.GetSpoilers(Configuration.CheckSpoiler("Player")).LengthAdjust);
		shop.SpoilersBuy();
		Assert.Equal(-1, Configuration.CheckSpoiler("Player"));
		Assert.Null(shop.BoughtSpoiler);
	}

	[Fact]
	public void BoughtSpoiler_ConvertsCopyToScrollValues()
	{
		Scenes.Reset();
		// The saved 0.125 and -0.25 should reach the bars as 0.5 + 2 × adjust = 0.75 and 0.
		// BoughtSpoiler holds those scroll values, while the final assert shows the saved object
		// itself stays at 0.125, so the conversion works on a copy.
		SpoilerInfo saved = new SpoilerInfo { ResId = 3, Name = "Wing", GroupID = 1, LengthAdjust = 0.125f, HeightAdjust = -0.25f };
		Configuration.GetTuning("Player").Spoiler = saved;
		GarageInterfaceController garage = Scenes.GarageScene();
		SpoilersInterfaceController shop = garage.Spoilers;
		garage.gameObject.SendMessage("ShowSpoilers");
		Assert.Equal("Sport, Wing", shop.CurSetNameLabel.text + ", " + shop.OldSpoilerLabel.text);
		Assert.Equal(0.75f, shop.BoughtSpoiler.LengthAdjust);
		Assert.Equal(0f, shop.BoughtSpoiler.HeightAdjust);
		Assert.Equal(0.75f, shop.LengthScrollBar.scrollValue);
		Assert.Equal(0f, shop.HeightScrollBar.scrollValue);
		Assert.Equal(0.125f, saved.LengthAdjust);
	}
}
