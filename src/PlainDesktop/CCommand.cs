/*
 * Defines the serializable command bindings and their parameter types, plus plain data holders for
 * colors, images, fonts, desktop icons, tooltip settings and window-enumeration counters. A
 * CCommand pairs a command kind with an untyped Param, and CHotKey and CMouse add a key or mouse
 * trigger to it. ParaString turns the parameter into short display text by testing Cmd and
 * pattern-matching Param, while NoParam and Plus sort commands by whether they take a parameter or
 * a "+" option. Same compares two bindings in stages: trigger first, then the command fields, then
 * the parameter through each parameter class's own Same. The Enabled setter on CSaveTooltip keeps
 * the tooltip flag, the menu flag and two menu check marks in step.
 */
namespace PlainDesktop;
using System;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;
using static Library.MouseHook;
using static Library.TooltipA;
using VirtualDesktop;
using static PlainDesktop.DesktopPanel;

internal class CTmIconTag
{
	internal int before;
	internal int interval;
	internal int timeout;
	internal DateTime dtOut;
}

/// <summary>
///   Command.
///   Class
/// </summary>
[DataContract(Name = "Command", Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]
[KnownType(typeof(Program.CColorAdjust))]
[KnownType(typeof(CPanelParameter))]
[KnownType(typeof(CIconParameter))]
[KnownType(typeof(CMoveIconParameter))]
[KnownType(typeof(CFitIconParameter))]
[KnownType(typeof(CPlainDtParameter))]
[KnownType(typeof(CPinParameter))]
[KnownType(typeof(CSwitchDtParameter))]
[KnownType(typeof(CCreateDtParameter))]
[KnownType(typeof(CRemoveDtParameter))]
internal class CCommand
{
	/// <summary>
	/// Serialized under the name "Command", so saved data depends on this name rather than on the
	/// field name; renaming the DataMember name would stop earlier saved values from loading.
	/// </summary>
	[DataMember(Name = "Command")]
	internal ECmd Cmd;
	/// <summary>
	/// The runtime type of Param follows Cmd: an int or string for Help, a Color or CColorAdjust
	/// for SimpleColor, a bool for SwDtWinApp, and one of the parameter classes below for the other
	/// commands that carry one.
	/// </summary>
	[DataMember(Name = "Parameter")]
	internal object?Param;
	/// <summary>
	/// Entry and Modify are both compared by Same, so two bindings with identical triggers and
	/// parameters but different timestamps are not the same.
	/// </summary>
	[DataMember] internal DateTime Entry;
	[DataMember] internal DateTime Modify;
	/// <summary>true:.:no save.  Caution!</summary>
	[DataMember] internal bool Save;
	/// <summary>
	/// On is copied by CopyTo but never compared by Same.
	/// </summary>
	[DataMember] internal bool On;

	/// <summary>Parameter string.</summary>
	/// <param name="upperLower">on/off: Upper case/Lower case.</param>
	internal string?  ParaString(bool? upperLower)
	{
		// Local.
		string? UpperLowerIf(string bs) => upperLower != null ? (bool)upperLower ? bs.ToUpper() : bs.ToLower() : bs;

		// UpperLowerIf leaves text as it is when upperLower is null, upper-cases it for true and
		// lower-cases it for false. Each block below tests Cmd on its own. A command with no
		// block, or whose Param is not the expected type, returns null.
		string? ret = null;
		if (Cmd == ECmd.Help) {
			// An int is shown in decimal and a string passes through; any other Param type makes
			// the `as` yield null.
			ret = Param is int j ? $"{j}" : Param as string;
		}

		if (Cmd == ECmd.SimpleColor) {
			if (Param is Color co) {
				if (co.IsNamedColor) {
					ret = co.Name;
				} else {
					// Drops the alpha byte so that the value can be compared with the entries of
					// Program.paletteW10, e.g. ARGB 0xFF336699 becomes 0x336699.
					int coArgb = co.ToArgb() & 0x00ffffff;
					int ci = Array.FindIndex(Program.paletteW10, co => co == coArgb);
					// A palette hit at index ci gives the letter at that position, e.g. index 2
					// gives "C". A miss gives hex without leading zeros, e.g. 0x0000FF gives
					// "0xFF".
					ret = ci >= 0 ? $"{"ABCDEFGHIJKLMNOPQRSTUVWXYZ"[ci]}" : $"0x{coArgb:X}";
				}
			}
			else if (Param is Program.CColorAdjust ca)
			{
				String? ttl = null;
				float r = 0;
				// Only the first nonzero value of Hue, Saturation and Luminance, in that order, is
				// shown. If all three are zero, ttl stays null and nothing is returned.
				if (ca.Hue != 0) {
					ttl = "Hue";
					r = ca.Hue;
				} else if (ca.Saturation != 0) {
					ttl = "Sat";
					r = ca.Saturation;
				} else if (ca.Luminance != 0) {
					ttl = "Lum";
					r = ca.Luminance;
				}
				// The sign comes first, then the title, then the number formatted with "#,0.#".
				// Hue 12.34 with upperLower null gives "+Hue,12.3". A negative value carries its
				// minus twice, so Saturation -5 gives "-Sat,-5".
				if (ttl != null) ret = (r >= 0 ? "+" : "-") + UpperLowerIf(ttl) + string.Format($",{r:#,0.#}");
			}
		}

		// These three commands show a fixed label and never look at Param.
		if (Cmd == ECmd.InputColor) ret = UpperLowerIf("Color");
		if (Cmd == ECmd.SelectColor) ret = UpperLowerIf("Name");

		if (Cmd == ECmd.SelectImage) ret = UpperLowerIf("Image");

		if (Cmd == ECmd.Icon) {
			// Interpolating the enum yields its member name, which is then cased by UpperLowerIf.
			if (Param is CIconParameter iconParam) ret = UpperLowerIf($"{iconParam.Icon}");
		}

		if (Cmd == ECmd.MoveIcon) {
			if (Param is CMoveIconParameter moveParam) ret = UpperLowerIf($"{moveParam.Direction}");
		}

		if (Cmd == ECmd.FitIcon) {
			if (Param is CFitIconParameter fitParam) ret = UpperLowerIf($"{fitParam.Position}");
		}

		// Plain and create commands are forced to show no text, even when their parameter is
		// present.
		if (Cmd == ECmd.PlainDt && Param is CPlainDtParameter) ret = null;

		if (Cmd == ECmd.CreateDt && Param is CCreateDtParameter) ret = null;

		if (Cmd == ECmd.RemoveDt) {
			// Number is stored zero-based and shown one-based, so Number 0 shows as "1". Other
			// Remove values show their enum name.
			if (Param is CRemoveDtParameter removeDtParam)
				ret = removeDtParam.Remove == ERemoveDt.Desktop ? $"{removeDtParam.Number + 1}" : UpperLowerIf($"{removeDtParam.Remove}");
		}

		if (Cmd == ECmd.SwitchDt) {
			// Uses the same one-based display as RemoveDt: an Element switch with Number 3 shows
			// "4".
			if (Param is CSwitchDtParameter switchElementdt)
				ret = switchElementdt.SwitchDt == ESwitchDt.Element ? $"{switchElementdt.Number + 1}" : UpperLowerIf($"{switchElementdt.SwitchDt}");
		}

		if (Cmd == ECmd.SwitchDepend) {
			if (Param is CSwitchDtParameter switchParam)
				ret = switchParam.SwitchDt == ESwitchDt.Element ? $"{switchParam.Number + 1}" : UpperLowerIf($"{switchParam.SwitchDt}");
		}

		// SwDtWinApp, and the commands tested near the end, add no text, so ParaString returns
		// null for them.
		if (Cmd == ECmd.SwDtWinApp) { }

		if (Cmd == ECmd.PinApplication) {
			// Gives the target ("Mouse" or "Active") and then the action, where a null Pin means
			// "Switch". For example, Mouse true with Pin false gives "Mouse,Unpin".
			if (Param is CPinParameter pinApp)
				ret = UpperLowerIf(pinApp.Mouse ? "Mouse" : "Active") + "," + UpperLowerIf(pinApp.Pin == null ? "Switch" : ((bool)pinApp.Pin ? "Pin" : "Unpin"));
		}

		if (Cmd == ECmd.PinWindow)
			if (Param is CPinParameter pinWin)
				ret = UpperLowerIf(pinWin.Mouse ? "Mouse" : "Active") + "," + UpperLowerIf(pinWin.Pin == null ? "Switch" : ((bool)pinWin.Pin ? "Pin" : "Unpin"));

		if (Cmd == ECmd.Panel)
			if (Param is CPanelParameter panel) {
				// Builds comma-separated fields in this order: State, StgsMode (null "Last", true
				// "Stgs", false "DT"), Keep, LeaveClose, then location. A Fix location adds the
				// raw coordinates "X,Y", which no casing affects, so that form has six parts.
				ret =
					UpperLowerIf($"{panel.State}") + ","
					+ UpperLowerIf(panel.StgsMode == null ? "Last" : ((bool)panel.StgsMode ? "Stgs" : "DT")) + ","
					+ UpperLowerIf(panel.Keep == null ? "Last" : ((bool)panel.Keep ? "Keep" : "NotKeep")) + ","
					+ UpperLowerIf(panel.LeaveClose == null ? "Last" : $"{panel.LeaveClose}") + ","
					+ (panel.Loc == EDtPanelLoc.Fix ? $"{panel.X},{panel.Y}" : UpperLowerIf($"{panel.Loc}"));
			}

		if (Cmd == ECmd.AutoStgs) { }
		if (Cmd == ECmd.ShowArgs) { }
		if (Cmd == ECmd.HotkeyMouse) { }

		if (Cmd == ECmd.AboutThis) { }
		if (Cmd == ECmd.Exit) { }

		return ret;
	}

	/// <summary>No parameter.</summary>
	internal bool NoParam()
	{
		// True only for the listed commands. Every other command, including Help, SimpleColor and
		// Stay, returns false.
		bool ret = false;
		switch (Cmd) {
		case ECmd.None:
		case ECmd.Error:
		case ECmd.SwColorImage:
		case ECmd.KeyCode:
		case ECmd.TaskView:
		case ECmd.AutoStgs:
		case ECmd.ShowArgs:
		case ECmd.HotkeyMouse:
		case ECmd.AboutThis:
		case ECmd.Exit: ret = true; break;
		}
		return ret;
	}

	/// <summary>+More.</summary>
	/// <param name="noPlus">no Plus.</param>
	internal bool Plus(out bool noPlus)
	{
		// Returns two flags. noPlus is true for commands that never take a "+" option. For
		// commands that do, the result is one flag from Param, or false when Param is not the
		// expected type. Exit and any unlisted command, such as SimpleColor or RemoveDt, leave
		// both flags false.
		bool ret = false;
		noPlus = false;
		switch (Cmd) {
		case ECmd.None:
		case ECmd.Error:
		case ECmd.Help:
		case ECmd.InputColor:
		case ECmd.SelectColor:
		case ECmd.SelectImage:
		case ECmd.SwColorImage:
		case ECmd.KeyCode:
		case ECmd.PinApplication:
		case ECmd.PinWindow:
		case ECmd.TaskView:
		case ECmd.Panel:
		case ECmd.AutoStgs:
		case ECmd.ShowArgs:
		case ECmd.HotkeyMouse:
		case ECmd.AboutThis: noPlus = true; break;
		case ECmd.Exit: break;

		case ECmd.Icon: if (Param is CIconParameter ip) ret = ip.SimpleColor; break;
		case ECmd.MoveIcon: if (Param is CMoveIconParameter mip) ret = mip.One; break;
		case ECmd.FitIcon: if (Param is CFitIconParameter fit) ret = fit.Left; break;
		case ECmd.PlainDt: if (Param is CPlainDtParameter pln) ret = pln.Icon; break;
		case ECmd.CreateDt: if (Param is CCreateDtParameter cre) ret = cre.Switch; break;
		case ECmd.SwitchDt: if (Param is CSwitchDtParameter swc) ret = swc.Loop; break;
		case ECmd.SwitchDepend: if (Param is CSwitchDtParameter swd) ret = swd.Loop; break;
		// Inverted on purpose: a SwDtWinApp Param of false reports the "+" option as set.
		case ECmd.SwDtWinApp: if (Param is bool swa) ret = !swa; break;
		}
		return ret;
	}

	/// <summary>Same ... and stream.</summary>
	/// <param name="a">CCommand or CHotKey or CMouse.</param>
	/// <param name="b">CCommand or CHotKey or CMouse.</param>
	internal static bool Same(CCommand? a, CCommand? b)
	{
		// Reference equality comes first, so two nulls compare equal and a single null compares
		// unequal.
		if (ReferenceEquals(a, b)) return true;
		if (a == null || b == null) return false;

		// Hot keys match on ModKey and Key only. Otherwise b must be a CMouse, and both sides are
		// compared by SameMouse, which ignores Data and Arg.
		if (a is CHotKey ahot) {
			if (b is not CHotKey bhot) return false;
			if (!CHotKey.SameKey(ahot, bhot)) return false; // Unconfirmed CHotKey.Off.
		}
		else {
			if (b is not CMouse) return false;
			if (!CMouse.SameMouse((CMouse)a, (CMouse)b)) return false; // Unconfirmed CMouse.Off.
		}
		// After the trigger matches, Cmd, Save, Entry and Modify must also match; On is not
		// checked.
		if (a.Cmd != b.Cmd) return false;
		if (a.Save != b.Save) return false;
		if (a.Entry != b.Entry) return false;
		if (a.Modify != b.Modify) return false;

		var ap = a.Param;
		var bp = b.Param;

		// The parameter comparison is chosen by a.Cmd. The listed commands compare equal whatever
		// their Param holds. The direct casts pass a null Param on to the parameter class's Same,
		// which handles nulls; a Param of another type makes the cast throw.
		return a.Cmd switch {
			ECmd.None or
			ECmd.Error or
			ECmd.SwColorImage or
			ECmd.InputColor or
			ECmd.KeyCode or
			ECmd.SelectColor or
			ECmd.SelectImage or
			ECmd.TaskView or
			ECmd.Stay or
			ECmd.AutoStgs or
			ECmd.ShowArgs or
			ECmd.HotkeyMouse or
			ECmd.AboutThis or
			ECmd.Exit => true,

			ECmd.Help => ap == bp,

			ECmd.SimpleColor => (ap is Color co && bp is Color cp) ? co == cp : ap is Program.CColorAdjust ca && bp is Program.CColorAdjust cb ? Program.CColorAdjust.Same(ca, cb) : ap == bp,

			ECmd.Icon => ap is CIconParameter aIcon && bp is CIconParameter bIcon ? CIconParameter.Same(aIcon, bIcon) : ap == bp,

			ECmd.MoveIcon => CMoveIconParameter.Same((CMoveIconParameter)ap, (CMoveIconParameter)bp),
			ECmd.FitIcon => CFitIconParameter.Same((CFitIconParameter)ap, (CFitIconParameter)bp),
			ECmd.PlainDt => CPlainDtParameter.Same((CPlainDtParameter)ap, (CPlainDtParameter)bp),
			ECmd.CreateDt => CCreateDtParameter.Same((CCreateDtParameter)ap, (CCreateDtParameter)bp),
			ECmd.RemoveDt => CRemoveDtParameter.Same((CRemoveDtParameter)ap, (CRemoveDtParameter)bp),
			ECmd.SwitchDt or ECmd.SwitchDepend => CSwitchDtParameter.Same((CSwitchDtParameter)ap, (CSwitchDtParameter)bp),
			ECmd.SwDtWinApp => (bool)ap == (bool)bp,
			ECmd.PinApplication => CPinParameter.Same((CPinParameter)ap, (CPinParameter)bp),
			ECmd.PinWindow => CPinParameter.Same((CPinParameter)ap, (CPinParameter)bp),
			ECmd.Panel => CPanelParameter.Same((CPanelParameter)ap, (CPanelParameter)bp),
			_ => true,
		};
	}

	/// <summary>Copyment. Unconfirmed.Off.</summary>
	internal void CopyTo(CCommand cc)
	{
		// Copies the six CCommand fields only; subclass fields such as ModKey, Key or Bounds are
		// not copied. Param is assigned by reference, so a parameter object is then shared, and
		// changing its fields affects both commands.
		cc.On = On;
		cc.Cmd = Cmd;
		cc.Param = Param;
		cc.Save = Save;
		cc.Modify = Modify;
		cc.Entry = Entry;
	}
}

/// <summary>Parameter for icon.Class.</summary>
[DataContract(Name = "IconParameter", Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]
internal class CIconParameter
{
	/// <summary>
	/// Read by CCommand.Plus as the "+" flag for Icon commands.
	/// </summary>
	[DataMember] internal bool SimpleColor;
	/// <summary>
	/// Its member name is the text ParaString shows for Icon.
	/// </summary>
	[DataMember] internal Library.DesktopIcon.EIcon Icon;
	/// <summary>class CIconParameter.bool Same(a,bt)</summary>
	/// <param name="a">Case: Icon parameter.</param>
	/// <param name="b">Case: Icon parameter.</param>
	internal static bool Same(CIconParameter a, CIconParameter b)
		=> ReferenceEquals(a, b) ? true : a == null || b == null ? false : a.SimpleColor != b.SimpleColor ? false : !(a.Icon != b.Icon);
}

/// <summary>Move icon-parameter.Class.</summary>
[DataContract(Name = "MoveIconParameter", Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]
internal class CMoveIconParameter
{
	/// <summary>
	/// Its name is the text ParaString shows for MoveIcon.
	/// </summary>
	[DataMember] internal EDtIconMove Direction;
	/// <summary>
	/// The "+" flag that Plus reports for MoveIcon.
	/// </summary>
	[DataMember] internal bool One;
	/// <summary>class CMoveIconParameter.bool Same(a,CMoveIconParameter)</summary>
	/// <param name="a">Case: Move icon-parameter.</param>
	/// <param name="b">Case: Move icon-parameter.</param>
	internal static bool Same(CMoveIconParameter a, CMoveIconParameter b)
		=> ReferenceEquals(a, b) ? true : a == null || b == null ? false : a.Direction != b.Direction ? false : !(a.One != b.One);
}

/// <summary>Alignment icon-parameter.Class.</summary>
[DataContract(Name = "FitIconParameter", Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]
internal class CFitIconParameter
{
	/// <summary>
	/// Its name is the text ParaString shows for FitIcon.
	/// </summary>
	[DataMember] internal EDtIconFitGrid Position;
	/// <summary>
	/// The "+" flag that Plus reports for FitIcon.
	/// </summary>
	[DataMember] internal bool Left;
	/// <summary>class CFitIconParameter.bool Same(a,CFitIconParameter)</summary>
	/// <param name="a">Case: Alignment parameter.</param>
	/// <param name="b">Case: Alignment parameter.</param>
	internal static bool Same(CFitIconParameter a, CFitIconParameter b)
		=> ReferenceEquals(a, b) ? true : a == null || b == null ? false : a.Position != b.Position ? false : !(a.Left != b.Left);
}

/// <summary>Parameter for panel.Class.</summary>
[DataContract(Name = "PanelParameter", Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]
internal class CPanelParameter
{
	/// <summary>
	/// The first field in ParaString's panel text.
	/// </summary>
	[DataMember] internal EPanelState State;
	/// <summary>
	/// Null is shown as "Last" by ParaString.
	/// </summary>
	[DataMember] internal bool?Keep;
	/// <summary>
	/// Null is shown as "Last"; any other value shows its enum name.
	/// </summary>
	[DataMember] internal ELeave?LeaveClose;
	/// <summary>
	/// Serialized as "Location". When its value is Fix, ParaString shows X and Y instead of the
	/// enum name.
	/// </summary>
	[DataMember(Name = "Location")]
	internal EDtPanelLoc Loc;
	/// <summary>Location X.</summary>
	[DataMember] internal int X;
	/// <summary>Location Y.</summary>
	[DataMember] internal int Y;
	/// <summary>Config-mode.</summary>
	[DataMember] internal bool?StgsMode;
	/// <summary>class CPanelParameter.bool Same(a,CPanelParameter)</summary>
	/// <param name="a">Case: Panel parameter.</param>
	/// <param name="b">Case: Panel parameter.</param>
	internal static bool Same(CPanelParameter a, CPanelParameter b)
		=> ReferenceEquals(a, b) ? true : a == null || b == null ? false :
		a.State == b.State && a.Keep == b.Keep && a.LeaveClose == b.LeaveClose && a.Loc == b.Loc && a.X == b.X && a.Y == b.Y && a.StgsMode == b.StgsMode;
}

/// <summary>Parameter for plain.Class.</summary>
[DataContract(Name = "PlainDtParameter", Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]
internal class CPlainDtParameter
{
	/// <summary>
	/// All five fields below take part in Same, in this order.
	/// </summary>
	[DataMember] internal EMinimizeAll MinAll;
	/// <summary>
	/// The "+" flag that Plus reports for PlainDt.
	/// </summary>
	[DataMember] internal bool Icon;
	/// <summary>0:All in one, 1:Individual. If Minimize-all, reset.</summary>
	[DataMember] internal int/*index*/MethodIndex;
	/// <summary>
	/// Interval and Timeout are used only in the comparison here; ParaString shows neither.
	/// </summary>
	[DataMember] internal int Interval;
	[DataMember] internal int Timeout;
	/// <summary>class CPlainDtParameter.bool Same(a,CPlainDtParameter)</summary>
	/// <param name="a">Case: Plain parameter.</param>
	/// <param name="b">Case: Plain parameter.</param>
	internal static bool Same(CPlainDtParameter a, CPlainDtParameter b)
		=> ReferenceEquals(a, b) ? true : a == null || b == null ? false :
		a.MinAll != b.MinAll ? false : a.Icon != b.Icon ? false : a.MethodIndex != b.MethodIndex ? false : a.Interval != b.Interval ? false : !(a.Timeout != b.Timeout);
}

/// <summary>Parameter for switch.Class.</summary>
[DataContract(Name = "SwitchDtParameter", Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]
internal class CSwitchDtParameter
{
	/// <summary>
	/// Only when this is Element does Number appear in ParaString, shown one-based.
	/// </summary>
	[DataMember] internal ESwitchDt SwitchDt;
	[DataMember] internal int Number;
	/// <summary>
	/// Compared by Same but not shown by ParaString.
	/// </summary>
	[DataMember] internal bool KeyInput;
	/// <summary>
	/// The "+" flag that Plus reports for SwitchDt and SwitchDepend.
	/// </summary>
	[DataMember] internal bool Loop;
	/// <summary>class CSwitchDtParameter.bool Same(a,CSwitchDtParameter)</summary>
	/// <param name="a">Case: Switch parameter.</param>
	/// <param name="b">Case: Switch parameter.</param>
	internal static bool Same(CSwitchDtParameter a, CSwitchDtParameter b)
		=> ReferenceEquals(a, b) ? true : a == null || b == null ? false :
		a.SwitchDt != b.SwitchDt ? false : a.Number != b.Number ? false : a.KeyInput != b.KeyInput ? false : !(a.Loop != b.Loop);
}

/// <summary>Parameter for pin.Class.</summary>
[DataContract(Name = "PinParameter", Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]
internal class CPinParameter
{
	/// <summary>
	/// Has three states: null is shown as "Switch", true as "Pin" and false as "Unpin".
	/// </summary>
	[DataMember] internal bool?Pin;
	/// <summary>True: Under mouse, False: Foreground window.</summary>
	[DataMember] internal bool Mouse;
	/// <summary>class CPinParameter.bool Same(a,CPinParameter)</summary>
	/// <param name="a">Case: Pin parameter.</param>
	/// <param name="b">Case: Pin parameter.</param>
	internal static bool Same(CPinParameter a, CPinParameter b)
		=> ReferenceEquals(a, b) ? true : a == null || b == null ? false : a.Pin == b.Pin ? a.Mouse == b.Mouse : false;
}

/// <summary>Parameter for create.Class.</summary>
[DataContract(Name = "CreateDtParameter", Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]
internal class CCreateDtParameter
{
	/// <summary>
	/// The "+" flag that Plus reports for CreateDt.
	/// </summary>
	[DataMember] internal bool Switch;
	/// <summary>
	/// Compared by Same only.
	/// </summary>
	[DataMember] internal bool Shell;
	/// <summary>class CCreateDtParameter.Same(a,CCreateDtParameter)</summary>
	/// <param name="a">Case: Create parameter.</param>
	/// <param name="b">Case: Create parameter.</param>
	internal static bool Same(CCreateDtParameter a, CCreateDtParameter b)
		=> ReferenceEquals(a, b) ? true : a == null || b == null ? false : a.Switch == b.Switch ? a.Shell == b.Shell : false;
}

/// <summary>Parameter for remove.Class.</summary>
[DataContract(Name = "RemoveDtParameter", Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]
internal class CRemoveDtParameter
{
	/// <summary>
	/// When this is Desktop, ParaString shows Number one-based instead of the enum name.
	/// </summary>
	[DataMember] internal ERemoveDt Remove;
	[DataMember] internal int Number;
	/// <summary>
	/// Compared by Same but not shown by ParaString.
	/// </summary>
	[DataMember] internal bool Confirm;
	/// <summary>class CRemoveDtParameter.bool Same(a,CRemoveDtParameter)</summary>
	/// <param name="a">Case: Remove parameter.</param>
	/// <param name="b">Case: Remove parameter.</param>
	internal static bool Same(CRemoveDtParameter a, CRemoveDtParameter b)
		=> ReferenceEquals(a, b) ? true : a == null || b == null ? false : a.Remove == b.Remove ? a.Number == b.Number ? a.Confirm == b.Confirm : false : false;
}

/// <summary>Hot key item. Class</summary>
[DataContract(Name = "HotKeyItem", Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]
internal class CHotKey : CCommand
{
	/// <summary>
	/// Serialized as "Modifier". Together with Key, it is all that SameKey compares.
	/// </summary>
	[DataMember(Name = "Modifier")]
	internal ModKeys ModKey;
	/// <summary>
	/// A CHotKey's Clone is a shallow MemberwiseClone, so a cloned hot key shares the same Param
	/// object.
	/// </summary>
	[DataMember] internal Keys Key;

	/// <summary>Closed item.Hot key.Class</summary>
	internal CHotKey Clone()
		=> (CHotKey)MemberwiseClone();

	/// <summary>Same Hotkey.Dl.</summary>
	/// <param name="a">Is instantly hot key.</param>
	/// <param name="b">Is editing hot key.</param>
	internal static bool SameKey(CHotKey a, CHotKey b)
		=> a.ModKey == b.ModKey && a.Key == b.Key;
}

/// <summary>Case: Mouse. Class.</summary>
[DataContract(Name = "MouseItem", Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]
internal class CMouse : CCommand
{
	/// <summary>=> CCommand.Param as string.Command line.Only CMouse.HotMouse.Arg.</summary>
	[DataMember] internal string?Arg;
	/// <summary>
	/// SameMouse compares Bounds, WM, Once and Time. Overlap instead treats two triggers as
	/// clashing when WM and Data match and their Bounds have a non-empty intersection.
	/// </summary>
	[DataMember] internal Rectangle Bounds;
	[DataMember] internal WM WM;
	/// <summary>
	/// Checked by Overlap but not by SameMouse.
	/// </summary>
	[DataMember] internal int Data;
	[DataMember] internal bool Once;
	[DataMember] internal int Time;
	/// <summary>
	/// Not a DataMember, so it is never saved.
	/// </summary>
	internal bool MovedNotPos;  //Unconfirmed CMouse.Off.

	/// <summary>Closed item.Mouse.Class</summary>
	internal CMouse Clone() => (CMouse)MemberwiseClone();

	/// <summary>Same hot mouse.</summary>
	/// <param name="a">CMouse.</param>
	/// <param name="b">Is instantly hot mouse.</param>
	internal static bool SameMouse(CMouse a, CMouse b) => a.Bounds == b.Bounds && a.WM == b.WM && a.Once == b.Once && a.Time == b.Time;

	/// <summary>.Mouse.bool Overlap(a,b)</summary>
	/// <param name="a">CMouse.</param>
	/// <param name="b">Is instantly hot mouse.</param>
	internal static bool Overlap(CMouse a, CMouse b) => a.WM == b.WM && a.Data == b.Data && !Rectangle.Intersect(a.Bounds, b.Bounds).IsEmpty;
}

/// <summary>Color.Class</summary>
[DataContract(Name = "Color", Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]
internal class CColor
{
	[DataMember] internal int Argb;
	[DataMember] internal string?Name;
	/// <summary>Palette character index.</summary>
	[DataMember] internal string?Palette;
}

/// <summary>Background Image.Class</summary>
[DataContract(Name = "Image", Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]
internal class CImage
{
	[DataMember] internal string?File;
	[DataMember] internal string?Style;
	[DataMember] internal string?Tile;
}

/// <summary>Class CFont.Class</summary>
internal class CFont
{
	/// <summary>
	/// Not a data contract, so none of these fields is part of the saved settings.
	/// </summary>
	internal string Name;
	internal string AccessKey;
	internal float Size;
	internal int Index;
	internal FontStyle Style;
}

/// <summary>Image File.Class</summary>
[DataContract(Name = "ViewImageItem", Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]
internal class CViewImage
{
	/// <summary>
	/// The fields marked DataMember, up to SlideShow, are saved; Bitmap and Used exist only at run
	/// time.
	/// </summary>
	[DataMember] internal string? File;
	[DataMember] internal string? Tag;
	[DataMember] internal long FileDate;
	[DataMember] internal long FileSize;
	[DataMember] internal int Argb;
	[DataMember] internal int Width;
	[DataMember] internal int Height;

	/// <summary>This entry date.</summary>
	[DataMember] internal long DateEntry;

	/// <summary>Last used date.</summary>
	[DataMember] internal long DateUse;

	/// <summary>Used count.</summary>
	[DataMember] internal uint Count;

	/// <summary>True: Slide show.</summary>
	[DataMember] internal bool SlideShow;

	/// <summary>For slide-show.</summary>
	internal Bitmap? Bitmap;
	/// <summary>
	/// Not serialized.
	/// </summary>
	internal string Used;
}

/// <summary>Desktop icon data.Class</summary>
[DataContract(Name = "IconItem", Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]
internal class CDesktopIcon
{
	// Desktop icon properties.
	[DataMember] internal int Index;
	/// <summary>=> DesktopIcon.BufferIndex + 1.Entry desktop number.</summary>
	[DataMember] internal int N;
	/// <summary>
	/// Only Index, N, X, Y and Hide are saved. Name and the file details below are filled at run
	/// time and are lost on reload.
	/// </summary>
	internal string Name;
	/// <summary>Relative X-position of the upper-left on the container.Icon center.</summary>
	[DataMember] internal int X;
	/// <summary>Relative Y-position of the upper-left on the container.Icon center.</summary>
	[DataMember] internal int Y;
	/// <summary>
	/// Saved with the icon entry.
	/// </summary>
	[DataMember] internal bool Hide;
	internal DateTime Modify;
	internal DateTime Create;
	internal string SizeText;
	internal long Size;
	internal string ItemType;

	/// <summary>Cloned item.Desktop Icon</summary>
	internal CDesktopIcon Clone() => (CDesktopIcon)MemberwiseClone();
}

/// <summary>Save, Load and Migrate tool tip. Class CSaveTooltip.</summary>
[DataContract(Name = "Tooltip", Namespace = "http://schemas.datacontract.org/2004/07/PlainDesktop")]
internal class CSaveTooltip
{
	/// <summary>Consider Hotkey.On.At DtPanel.Plain desktop menu.On and Off.</summary>
	[DataMember(Name = "Enabled")]
	private bool Enabled_;

	/// <summary>Consider Hotkey.On.At DtPanel.Plain desktop menu.On and Off.</summary>
	internal bool Enabled {
		// The serializer writes Enabled_ directly under the name "Enabled", so loading does not
		// run the setter and its side effects.
		get => Enabled_;
		set {
			// Acts only on a real change, so assigning the current value touches nothing.
			if (value != Enabled_) {
				Enabled_ = value;
				// Each dependent object is updated only if it exists. A false value stops new
				// tooltips from showing.
				if (Program.TipA_ != null) Program.TipA_.bDisableShowNew = !value;

				// Forces the menu flag to follow Enabled, so an earlier EnabledMenu value is
				// overwritten.
				EnabledMenu = value;
				if (Stay.stay != null) Stay.stay.TsmiTooltip.Checked = value;
				if (DesktopPanel.DtPanel != null) DesktopPanel.DtPanel.tsmiTtEnabled.Checked = value;
			}
		}
	}

	/// <summary>True: Menu enabled.</summary>
	[DataMember] internal bool EnabledMenu = true;

	/// <summary>-1:Default.</summary>
	[DataMember] internal int BackColor = -1;

	/// <summary>
	/// Serialized as "Parameter".
	/// </summary>
	[DataMember(Name = "Parameter")]
	internal CParameter Param;
	[DataMember] internal string?Font;
	[DataMember] internal float FontSize;
	[DataMember] internal FontStyle FontStyle;
	[DataMember] internal EMouseLoc MouseLoc;
	[DataMember] internal bool InMouse;
	/// <summary>True: MouseLoc menu.</summary>
	[DataMember] internal EMouseLoc?MenuMouse = EMouseLoc.TopRightMouse;
}

/// <summary>Enumerator status.Class for ToolEnumWin, ToolBackground.</summary>
internal class CEnumStatus
{
	/// <summary>Re-live count.</summary>
	internal int EnumCount;

	/// <summary>Enumerator date.</summary>
	internal DateTime Date;

	/// <summary>Counter.All applications count for EnumWindow.</summary>
	internal int TopLevel;

	/// <summary>Ignore short width.Counter.</summary>
	internal int IgnoreShortW;

	/// <summary>Ignore short height.Counter.</summary>
	internal int IgnoreShorH;

	/// <summary>Ignore borderless.Counter.</summary>
	internal int IgnoreShortB;

	/// <summary>Ignore Z order.Counter.</summary>
	internal int IgnoreShortZ;

	/// <summary>Back desktop index.</summary>
	internal int BackDt;

	/// <summary>Plain desktop of this.Counter.</summary>
	internal int My;

	/// <summary>Ignore Hidden.Counter.</summary>
	internal int Hidden;

	/// <summary>Ignore Minimized.Counter.</summary>
	internal int Minimized;

	/// <summary>Ignore Not Render.Counter.</summary>
	internal int NotRender;

	/// <summary>Ignore Cloaked.Counter.</summary>
	internal int Cloaked;

	/// <summary>Ignore Frame out.Counter.</summary>
	internal int FrameOut;

	/// <summary>.CEnumStatus.ResetEnumCount()</summary>
	internal void ResetEnumCount()
	{
		// Clears the counters for one enumeration pass. EnumCount and Date are left as they are,
		// so they carry over from pass to pass.
		TopLevel = 0;
		// BackDt is reset to -1 rather than 0, unlike the counters.
		BackDt = -1;
		My = 0;
		Hidden = 0;
		Minimized = 0;
		NotRender = 0;
		Cloaked = 0;
		FrameOut = 0;
		IgnoreShortW = 0;
		IgnoreShorH = 0;
		IgnoreShortB = 0;
		IgnoreShortZ = 0;
	}
}
