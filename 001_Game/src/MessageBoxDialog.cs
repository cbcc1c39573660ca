/*
 * Looks up the dialog's buttons, button groups, labels and mask sprite by path under the panel and
 * caches them in public fields. Init overwrites every field on each call and logs each lookup that
 * comes back empty. After that, only if the UI manager singleton reports it is initialized,
 * RebindControls fills each null field with a component the manager returns for that type name and
 * logs a mismatch warning. Controls found in Init are never replaced.
 */
using UnityEngine;
using Game;
using Game.Common;
using Game.UI.UICommon;

public class MessageBoxDialog : XUIPanel 
{
	/// <summary>
	/// A field ends up null if its lookup found nothing or found an object of another type, because
	/// the `as` casts give null instead of throwing.
	/// </summary>
	public IXUIButton CloseButton;
	public IXUIButton No2Button;
	public IXUIButton Ok2Button;
	public IXUIButton OkButton;
	public IXUIButton CancelButton;
	public IXUIButton No3Button;
	public IXUIButton Ok3Button;
	public IXUIGroup Group2;
	public IXUIGroup ButtonGroup;
	public IXUIGroup Group3;
	public IXUILabel InfoLabel;
	public IXUILabel TimeLabel;
	public IXUILabel Time1Label;
	public IXUILabel TitleLabel;
	public IXUILabel NameLabel;
	public IXUISprite MaskSprite;
	/// <summary>
	/// The warning uses the control's leaf name, not its full path, so Button_Ok2 is reported
	/// without its Group_Button2 prefix.
	/// </summary>
	private static void WarnMissing(string controlName)
	{
		XDebug.LogWarning("UI Resources and Code don't match! ------Dlg_MessageBox : " + controlName + "------ is null. ");
	}
	/// <summary>
	/// Callers cast the result with `as`, so a component that does not implement the expected
	/// interface also gives null.
	/// </summary>
	private static Component FallbackComponent(string componentName)
	{
		return Singleton<UIManager>.singleton.GetComponent(componentName);
	}
	/// <summary>
	/// Only null fields are touched, so a second call changes nothing for fields already filled. A
	/// fallback's cast is not checked again, so a field can still be null after its warning is
	/// logged.
	/// </summary>
	public void RebindControls()
	{
		// Trace: if Button_Close is missing, Init logs "Button_Close is null!", then this line
		// logs the mismatch warning and assigns whatever the manager returns for "XUIButton".
		if (CloseButton == null) { WarnMissing("Button_Close"); CloseButton = FallbackComponent("XUIButton") as IXUIButton; }
		if (No2Button == null) { WarnMissing("Button_No2"); No2Button = FallbackComponent("XUIButton") as IXUIButton; }
		if (Ok2Button == null) { WarnMissing("Button_Ok2"); Ok2Button = FallbackComponent("XUIButton") as IXUIButton; }
		if (OkButton == null) { WarnMissing("Button_Ok"); OkButton = FallbackComponent("XUIButton") as IXUIButton; }
		if (CancelButton == null) { WarnMissing("Button_Cancel"); CancelButton = FallbackComponent("XUIButton") as IXUIButton; }
		if (No3Button == null) { WarnMissing("Button_No3"); No3Button = FallbackComponent("XUIButton") as IXUIButton; }
		if (Ok3Button == null) { WarnMissing("Button_Ok3"); Ok3Button = FallbackComponent("XUIButton") as IXUIButton; }
		if (Group2 == null) { WarnMissing("Group_Button2"); Group2 = FallbackComponent("XUIGroup") as IXUIGroup; }
		if (ButtonGroup == null) { WarnMissing("Group_Button"); ButtonGroup = FallbackComponent("XUIGroup") as IXUIGroup; }
		if (Group3 == null) { WarnMissing("Group_Button3"); Group3 = FallbackComponent("XUIGroup") as IXUIGroup; }
		if (InfoLabel == null) { WarnMissing("Label_Info"); InfoLabel = FallbackComponent("XUILabel") as IXUILabel; }
		if (TimeLabel == null) { WarnMissing("Label_Time"); TimeLabel = FallbackComponent("XUILabel") as IXUILabel; }
		if (Time1Label == null) { WarnMissing("Label_Time1"); Time1Label = FallbackComponent("XUILabel") as IXUILabel; }
		if (TitleLabel == null) { WarnMissing("Label_Title"); TitleLabel = FallbackComponent("XUILabel") as IXUILabel; }
		if (NameLabel == null) { WarnMissing("Label_Name"); NameLabel = FallbackComponent("XUILabel") as IXUILabel; }
		if (MaskSprite == null) { WarnMissing("Mask"); MaskSprite = FallbackComponent("XUISprite") as IXUISprite; }
	}
	/// <summary>
	/// base.Init runs before any lookup.
	/// </summary>
	public override void Init()
	{
		base.Init();
		
		// Refresh UI Caches
		this.CloseButton = FindUIObject("Button_Close") as IXUIButton;
		if (CloseButton == null) XDebug.Log("Button_Close is null!");
		// Buttons sit under their group's path, so a renamed Group_Button2 makes No2Button,
		// Ok2Button and Group2 all null.
		this.No2Button = FindUIObject("Group_Button2/Button_No2") as IXUIButton;
		if (No2Button == null) XDebug.Log("Button_No2 is null!");
		this.Ok2Button = FindUIObject("Group_Button2/Button_Ok2") as IXUIButton;
		if (Ok2Button == null) XDebug.Log("Button_Ok2 is null!");
		this.OkButton = FindUIObject("Group_Button/Button_Ok") as IXUIButton;
		if (OkButton == null) XDebug.Log("Button_Ok is null!");
		this.CancelButton = FindUIObject("Group_Button3/Button_Cancel") as IXUIButton;
		if (CancelButton == null) XDebug.Log("Button_Cancel is null!");
		this.No3Button = FindUIObject("Group_Button3/Button_No3") as IXUIButton;
		if (No3Button == null) XDebug.Log("Button_No3 is null!");
		this.Ok3Button = FindUIObject("Group_Button3/Button_Ok3") as IXUIButton;
		if (Ok3Button == null) XDebug.Log("Button_Ok3 is null!");
		this.Group2 = FindUIObject("Group_Button2") as IXUIGroup;
		if (Group2 == null) XDebug.Log("Group_Button2 is null!");
		this.ButtonGroup = FindUIObject("Group_Button") as IXUIGroup;
		if (ButtonGroup == null) XDebug.Log("Group_Button is null!");
		this.Group3 = FindUIObject("Group_Button3") as IXUIGroup;
		if (Group3 == null) XDebug.Log("Group_Button3 is null!");
		this.InfoLabel = FindUIObject("Label_Info") as IXUILabel;
		if (InfoLabel == null) XDebug.Log("Label_Info is null!");
		this.TimeLabel = FindUIObject("Label_Time") as IXUILabel;
		if (TimeLabel == null) XDebug.Log("Label_Time is null!");
		this.Time1Label = FindUIObject("Label_Time1") as IXUILabel;
		if (Time1Label == null) XDebug.Log("Label_Time1 is null!");
		this.TitleLabel = FindUIObject("Label_Title") as IXUILabel;
		if (TitleLabel == null) XDebug.Log("Label_Title is null!");
		this.NameLabel = FindUIObject("Label_Name") as IXUILabel;
		if (NameLabel == null) XDebug.Log("Label_Name is null!");
		this.MaskSprite = FindUIObject("Mask") as IXUISprite;
		if (MaskSprite == null) XDebug.Log("Mask is null!");
		// If the manager is not yet initialized, missing fields stay null after Init, with only
		// the Log lines above.
		if (Singleton<UIManager>.singleton.IsInitialized)
		{
			RebindControls(); // Fill in missing references.
		}
	}
}
