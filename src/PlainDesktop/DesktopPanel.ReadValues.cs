/*
 * Compares desktop background descriptions, installs the panel's menu tooltips, copies background
 * records, and reads settings typed into tool strip text boxes. The ParseFloat, ParseDouble and
 * ParseInt helpers share one pattern: normalize the text, try to parse it, check the range, then
 * write the ref value and raise the update flag, or else show an error tip and leave the value
 * alone. Callers such as ReadWidthMax pass fields directly as the ref target, so a successful
 * parse stores the value before any follow-up steps run. Font menu items carry a CFont in their
 * Tag, which InitTsmiFont creates and SetTsmiFont reads back to build the item text, so
 * InitTsmiFont must run before SetTsmiFont is used on those items.
 */
using Library;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DtIndex = System.Int32;   // a virtual desktop index
using DtViewData = System.Object;

namespace PlainDesktop
{
  partial class DesktopPanel : Form
  {

    #region 内部処理

    /// <summary> 背景情報の同一性判定 </summary>
    static bool IsSameView(DtViewData viewA, DtViewData viewB)
    {
      // Each view is treated as a CColor, a CImage or null. A type mismatch, or any other non-null
      // type for viewA, leaves the result false.
      CColor oColorA, oColorB;
      CImage oImageA, oImageB;
      bool bRet = false; // 食い違う場合
      if (viewA is CColor)
      {
        if (viewB is CColor)
        {
          oColorA = (CColor)viewA;
          oColorB = (CColor)viewB;
          // Only the ARGB value decides equality, so two colors that differ only in Name or
          // Palette count as the same view.
          bRet = (oColorA.Argb == oColorB.Argb);
        }
      }
      else if (viewA is CImage)
      {
        if (viewB is CImage)
        {
          oImageA = (CImage)viewA;
          oImageB = (CImage)viewB;
          // The file path is compared ignoring case, so "A.JPG" and "a.jpg" match; Style and Tile
          // must also be equal.
          bRet
            = (String.Compare(oImageA.File, oImageB.File, true) == 0)
            && (oImageA.Style == oImageB.Style)
            && (oImageA.Tile == oImageB.Tile);
        }
      }
      else if (viewA == null)
      {
        // Two nulls are equal; null against any non-null view is not.
        bRet = (viewB == null);
      }
      return bRet;
    }
    #endregion 内部処理

    #region プロパティ設定

    /// <summary> ツールチップ追加設定 </summary>
    internal void SetTooltip()
    {
      string[] saName;
      ToolStripMenuItem[] atsmiWord;
      // Key command tooltips are set up first, then each item below gets either fixed text or a
      // callback.
      SetTipKeyCmd();
      TipA.SetTooltip(TsmiOpenLatest, AboutC.LatestInfoUrl);
      TipA.SetTooltip(tsmiDisableAnimation, "背景を単色に切り替えた時の\r\n色変化アニメーションや、色の\r\nちらつきを回避します。");
      TipA.SetTooltip(tsmiViewResetAll, "全デスクトップの背景設定を\r\nリセットします。");
      TipA.SetTooltip(tsmiViewSetAuto, "背景が変更されたら、その背景を自動的に\r\n現在デスクトップの背景に登録します。");
      TipA.SetTooltip(tsmiViewSetDefault, "現在のデスクトップの背景を既定背景に設定します。");
      // A callback is passed instead of text, so OnMenuShowTip builds the text each time the tip
      // is shown and reflects the default view at that moment.
      TipA.SetTooltip(tsmiSwitchDefault, new TooltipA.onTooltipShowingSIID(OnMenuShowTip));
      TipA.SetTooltip(tsmiDtIconHideMenu, "デスクトップ切替ボタンの右クリックメニュー「ア\r\nイコン」の「個別非表示設定」を有効にして非\r\n表示にするアイコンを指定できるようにします。\r\nアイコン数が多くメニュー表示に時間がかかる\r\nのが気になる場合は解除すると良い。\r\n(解除しても非表示設定は有効)");
      // The number 5 is formatted with the current culture and embedded as the minimum pixel value
      // in the distance and offset tooltips.
      string sIconValue = 5m.ToString();
      TipA.SetTooltip(tsTbDtIconDistance, "整列と格子に合わせる際の間隔を指定します。間隔は" +
        "\r\nアイコン・サイズの倍率、または、画素数(" + sIconValue +
        " 以上)で指\r\n定し、書式は \"名前下での X、Y、名前右での X、Y\"\r\nです。既定値は \"1, 1, 1, 1\" です。");
      // All four name-line items share the same tooltip text.
      foreach (ToolStripItem tsi in new ToolStripItem[] { tsmiDtIconName1, tsmiDtIconName2, tsmiDtIconName3, tsmiDtIconName4 })
      {
        TipA.SetTooltip(tsi, "名前を下に表示させた場合、高さ間隔を決\r\nめるための名前の最大行数を指定します。");
      }
      TipA.SetTooltip(tsTbDtIconOffset, "格子のオフセットをアイコン画像サイズの倍率、または、" +
          "\r\n画素数(" + sIconValue + " 以上)で指定します。書式は \"名前下での" +
          "\r\nX、Y、名前右での X、Y\" です。既定値は \"0, 0, 0, 0\"" +
          "\r\nです。");
      TipA.SetTooltip(tsmiDtBtImage, "（注意）次の値は「画像を表示する」とその他" +
        "\r\nで別々に保持するため、変更するとまとめて切" +
        "\r\nり替わります。パネルの最大幅、ボタンへの名" +
        "\r\n前表示、ボタンサイズの最小、ボタンへの名前" +
        "\r\nの配置と並び、BtWBRatio");
      TipA.SetTooltip(tsmiDtBtColor, "（注意）次の値は「画像を表示する」とその他" +
        "\r\nで別々に保持するため、変更するとまとめて切" +
        "\r\nり替わります。パネルの最大幅、ボタンへの名" +
        "\r\n前表示、ボタンサイズの最小、ボタンへの名前" +
        "\r\nの配置と並び、BtWBRatio");
      // The same warning text is used for all three button background modes.
      TipA.SetTooltip(tsmiDtBtNone, "（注意）次の値は「画像を表示する」とその他" +
        "\r\nで別々に保持するため、変更するとまとめて切" +
        "\r\nり替わります。パネルの最大幅、ボタンへの名" +
        "\r\n前表示、ボタンサイズの最小、ボタンへの名前" +
        "\r\nの配置と並び、BtWBRatio");
      TipA.SetTooltip(tsmiBtTextEdge, "文字の輪郭を強調します。");
      TipA.SetTooltip(tsmiBtTextBack, "文字の背景画像を抜きます。");
      TipA.SetTooltip(tsmiBtTextAlignLeft, "複数行の場合に、右または中\r\nでも左端を揃えます。");
      TipA.SetTooltip(tstbBtSizeMin, ReadSizeTip);
      TipA.SetTooltip(tsmiBarTotalName, "タスクバーのアイコンに数を\r\n表示する設定に適します。");
      TipA.SetTooltip(tsmiMyDtAdd, "マイ・デスクトップに現在のデスク\r\nトップの設定を追加登録します。");
      TipA.SetTooltip(tsmiMyDtApplyDt, "デスクトップ設定を現在のデスク\r\nトップに適用します。");
      TipA.SetTooltip(tsmiMyDtOrder, "選択した項目の順番を上げます。\r\nShift を押しながらでは下げます。\r\n最上位/最下位を更に上/下させると\r\n最下位/最上位になります。");
      // The format inserts csMyDtDate in full and then its first character.
      TipA.SetTooltip(tsTbMyDtName,
        string.Format("{0}書式{1} で名前に登録日時を\r\n含めることができます。", csMyDtDate, csMyDtDate[0]));
      TipA.SetTooltip(tsmiMyDtReset, "Shift+ で名前を含めてリセットします。");
      TipA.SetTooltip(tsmiIconSelectAll, "選択のたびに循環して切り替えます。");
      TipA.SetTooltip(tsmiIconAll, "選択のたびに循環して切り替えます。");
      TipA.SetTooltip(tsmiIconSortDistance, "基点(位置 0,0) からの距離。");
      TipA.SetTooltip(tsmiIconNameRight, "アイコンの名前を画像の右に表示するかどうか" +
        "\r\nを設定します。非設定では画像の下です。" +
        "\r\n現在デスクトップの場合、[Shift] では単に切り" +
        "\r\n替えるだけで位置を変更前に戻しません。");
      TipA.SetTooltip(tsmiIconSizeBigger, "[Shift] で少し、[Ctrl] で倍");
      TipA.SetTooltip(tsmiIconSizeSmaller, "[Shift] で少し、[Ctrl] で倍");
      TipA.SetTooltip(tsmiIconSizeShell, "シェル(Explorer)経由で設定するとサイズ切り" +
        "\r\n替えが早く、厳密なサイズに設定できます。" +
        "\r\n(最大、最小、＝ XX も厳密です。)");
      SetTipDtIconLineup();
      TipA.SetTooltip(tsmiIconMove, "画像サイズ分移動します。\r\n[Shift] を押しながらでは 2 倍、" +
        "\r\n[Ctrl] では 1 画素分移動します。");
      // Like the default-view tip, this tooltip is produced by a callback at display time.
      TipA.SetTooltip(tsmiIconFitGrid, new TooltipA.onTooltipShowingSIID(OnTsmiIconFitGrid));
      TipA.SetTooltip(tsmiIconFitNear, "選択されたアイコンの内で最も上のアイコンが" +
        "\r\n近くの格子に合うように、移動します。" +
        "\r\n[Shift] を押しながらでは、最も左のアイコン" +
        "\r\nが格子に合うようにします。");
      // saName and atsmiWord are parallel arrays: index i pairs a direction word with its
      // fit-to-grid item, so both must keep the same length and order.
      saName = new string[] { "上", "下", "左", "右" };
      atsmiWord = new ToolStripMenuItem[] { tsmiIconFitUp, tsmiIconFitDown, tsmiIconFitLeft, tsmiIconFitRight };
      for (int i = 0; i < saName.Length; i++)
      {
        TipA.SetTooltip(atsmiWord[i], saName[i] + "へ移動して選択されたアイコンの内で最も" +
          "\r\n上のアイコンが格子に合うようにします。" +
          "\r\n[Shift] を押しながらでは、最も左のアイコン" +
          "\r\nが格子に合うようにします。");
      }
      TipA.SetTooltip(tsmiIconLineupBack, new TooltipA.onTooltipShowingSIID(OnTsmiIconLineupBack));
      TipA.SetTooltip(tsmiIconSave, "現在のデスクトップ・アイコンを記憶します。");
      // This tooltip is registered only in develop mode.
      if (Program.develop) { TipA.SetTooltip(tsmiIconShowLayout, "develop [Shift] で生の値表示"); }
      TipA.SetTooltip(tsmiBtMove, "デスクトップ(設定)を指定の前(上)に、" +
        "\r\n[Shift] では、次(下)に、移動します。");
      // KeyCmdTips and tsmiKeyCmds are indexed together up to KeyCmdLength. Entries whose tip is
      // null get no tooltip.
      for (int i = 0; i < KeyCmdLength; i++)
      {
        string sTip = KeyCmdTips[i];
        if (sTip != null) { TipA.SetTooltip(tsmiKeyCmds[i], sTip); }
      }
      // Outside develop mode the conditional yields null, which adds nothing to the concatenated
      // text.
      TipA.SetTooltip(tsmiAdjustEnd,
        "「" + tsmiAdjust.Text + "」を非表示にします。" +
        (Program.develop ? "\r\n☑ は develop。\r\nShift で develop を切り替え" : null));
      TipA.SetTooltip(tsmiFeatureIcon, "デスクトップごとに配置や大きさ表示/非表示を" +
        "\r\n設定する機能を有効にする。" +
        "\r\n操作や設定は主にデスクトップ切替ボタンを" +
        "\r\n右クリックして「アイコン」メニューで行う。");
      TipA.SetTooltip(tsmiFeatureMyDt, "各デスクトップの設定をまとめて保存、復元" +
        "\r\nする機能を有効にする。" +
        "\r\n操作や設定は主にツールバーに表示するマイ・" +
        "\r\nデスクトップ・ボタン（既定は M）で行う。");
      TipA.SetTooltip(tsmiFeatureAutoDt, "自動で指定ウィンドウを指定仮想デスクトップに" +
        "\r\n表示する機能を有効にする。" +
        "\r\n設定は主にツールバーの自動仮想デスクトップ" +
        "\r\nボタン（既定は A）を押して行う。");
      TipA.SetTooltip(tsmiShowToolbar, "ツールバーの表示");
      TipA.SetTooltip(tsmiShowTbarMouse, "マウスがパネル上にある時表示");
      TipA.SetTooltip(tsmiShowTbarActive, "パネルがアクティブ時表示");
      TipA.SetTooltip(tsmiNormalToolbar, "ツールバー右端のボタンを － × にする。" +
        "\r\n解除時は既定では ⊥/－ になり、ボタンを" +
        "\r\n押すと「表示したまま」が切り替わる。");
      TipA.SetTooltip(tsmiBtKeepTopMost, "キープボタン(右端のボタン)を中クリック" +
        "\r\nした時の動作を「直ちに閉じる」から「常" +
        "\r\nに最前面の切り替え」に変更する。");
      TipA.SetTooltip(tsmiTransparentToolbar,
        "パネル背景を透明にした場合ツールバー" +
        "\r\n背景も透明にする。(操作性に制限あり)");
      TipA.SetTooltip(tsTbToolBtSizeFactor, "ツール・ボタンのサイズ調整。" +
        "\r\n大きくするには 1.0 より大きく、小さくするには 1.0" +
        "\r\n未満を指定。表示文字数を増やす場合や文字に" +
        "\r\n対してパネルアイコンを大きくする場合増加させる。" +
        "\r\n（注）単にサイズを調整する場合はフォントの" +
        "\r\nサイズで調整する。");
      TipA.SetTooltip(tsTbToolBtText, "ツール・ボタンの表示を \",\" 区切りで 7 項目" +
        "\r\n入力する。入力がないボタンは表示しない。" +
        "\r\n\",\" を含めて全て入力しない場合は既定値" +
        "\r\n\"[[]],M,A,☐,☒,⊥,－\"にリセットする。");
      TipA.SetTooltip(tsmiShowButton, "デスクトップ切替ボタンを表示する。");
      TipA.SetTooltip(tsmiBtArrange, "「ボタンサイズを同じにする」が非設定で" +
        "\r\nボタンが複数行となった時、ボタン配置" +
        "\r\nを整える。");
      TipA.SetTooltip(tsmiBtFocusClick, "ボタンをクリック時にフォーカスする。");
      TipA.SetTooltip(tsCbBtBorder, "BtBorder" +
        "\r\nボタンの枠スタイル");
      TipA.SetTooltip(tsCbBtBorderCurrent,
        "BtBorderCurrent\r\n現在デスクトップを示すボタンの枠スタイル");
      TipA.SetTooltip(tsTbBtMarginFactor, "ボタン間のマージン（空間）調整係数。" +
        "\r\n広くするには 1.0 より大きく、狭くするには" +
        "\r\n1.0 未満を指定。");
      TipA.SetTooltip(tsTbBtWBRatio, "ボタンの背景に色を付ける時、デスクトップの色" +
        "\r\nに混合する白黒の割合。-1.0 から 1.0 の範囲。" +
        "\r\n0 にするとデスクトップの色をそのまま表示する。" +
        "\r\n正の値で白、負で黒を混合する。");
      TipA.SetTooltip(tsTbBtTextPadding, "文字列の端からの位置を画素数で指定。" +
        "\r\n左、上、右、下、の順。");
      TipA.SetTooltip(tsTbBtEdgeDistance, "文字輪郭強調表示の距離係数。" +
        "\r\n0.0 から 100.0 の範囲。");
      TipA.SetTooltip(tsTbBtEdgeSoftness, "文字輪郭強調表示のぼかし係数。" +
        "\r\n0.0 から 100.0 の範囲。");
      TipA.SetTooltip(tsmiDefaultFont, "パネルのフォントをまとめて設定するには" +
        "\r\n他を既定にして、ここで設定する。");
      TipA.SetTooltip(tsmiToolBtFont, "ツール・ボタンのフォント");
      TipA.SetTooltip(tsmiBtFont, "デスクトップ切替ボタンのフォント");
      TipA.SetTooltip(tsmiMenuFont, "メニューのフォント");
      TipA.SetTooltip(tsmiIconFont, "アプリ・アイコンに表示するデスク" +
        "\r\nトップ(設定)番号のフォント");
      TipA.SetTooltip(tsmiTooltipFont, "ツールチップのフォント");
      TipA.SetTooltip(tsmiAdjColorInput, "以下の色設定では色を入力する。" +
        "\r\n非設定では色名称から選択。");
      TipA.SetTooltip(tsmiBackColor, "☑ はパネル背景透明設定時を意味。" +
        "\r\n□ 時はパネル背景色設定。☑ 時は透明解除。" +
        "\r\nShift+ でパネル背景透明切替。");
      TipA.SetTooltip(tsmiForeColor, "（現在未使用）" +
        "\r\n現在文字色は背景が明るい場合は" +
        "\r\n黒(系)、暗い場合は白(系)で表示。");
      TipA.SetTooltip(tsmiToolBarActiveColor,
        "パネルがアクティブな時にツールボタンが" +
        "\r\n配置されているバーに付ける色。");
      TipA.SetTooltip(tsmiBtBackColor, "ボタンの背景を表示しない設定時の" +
        "\r\nボタン背景色。");
      TipA.SetTooltip(tsmiBtColorCurrent, "ボタンの背景を表示しない設定の時の" +
        "\r\n現在デスクトップを示すボタン背景色。");
      TipA.SetTooltip(tsmiBtColorFocus, "ボタンがフォーカス時の枠の色" +
        "\r\n（参考）フォーカス時、スペースで左クリック" +
        "\r\nShift+スペースで中クリックと同じ動作をする。");
      TipA.SetTooltip(tsmiBtColorMouseEnter, "ボタン上にマウスが乗った時に" +
        "\r\n混合する色");
      TipA.SetTooltip(tsmiMenuBackColor, "メニュー背景色");
      TipA.SetTooltip(tsmiTooltipBackColor, "ツールチップの背景色");
      TipA.SetTooltip(tsmiIconColor, "アプリのアイコン色" +
        "\r\nモード別に保持される。");
      TipA.SetTooltip(tsmiKeyCmdEnable, "パネル アクティブ時、キー入力でコマンドを" +
        "\r\n実行する。 有効時は、一覧をパネルアイ" +
        "\r\nコンのツールチップで表示する。");
      TipA.SetTooltip(tsmiKeyCmdAll, "選択のたびに循環して切り替わる。");
      TipA.SetTooltip(tsmiKeyCmdEdit, "Shift キーを押しながら選択すると現在値" +
        "\r\nではなく既定値を元にする。この場合値を" +
        "\r\n変えずに編集画面を閉じると全てのコマン" +
        "\r\nドの設定が既定に戻る。");
      TipA.SetTooltip(tsmiMenuAckNone, "メニュー項目の選択にキーを使わないで" +
        "\r\nマウスで行う場合、選択するとメニュー" +
        "\r\n表示が見易くなる。");
      TipA.SetTooltip(tsmiMenuAckExcept, "メニュー項目数が多いことがあるデスク" +
        "\r\nトップ・アイコンの一覧とキー操作の一" +
        "\r\n覧部分はアクセスキーを表示しない。");
      TipA.SetTooltip(tsmiMenuIconSelect, "デスクトップ切替ボタンの右クリック・" +
        "\r\nメニュー「アイコン」にアイコンを選択" +
        "\r\nする「選択」メニューを表示する。");
      TipA.SetTooltip(tsmiMenuIconMove, "デスクトップ切替ボタンの右クリック・" +
        "\r\nメニュー「アイコン」にアイコンを移動" +
        "\r\nする「移動」メニューを表示する。");
      TipA.SetTooltip(tsmiMenuSortValue, "デスクトップ切替ボタンの右クリック・" +
        "\r\nメニュー「アイコン」のアイコン・リスト" +
        "\r\nに並べ替えの値を表示する。☑ では" +
        "\r\n全項目、▣ では該当項目だけ表示。");
      TipA.SetTooltip(tsmiMenuMyDtApply, "マイ・デスクトップの右クリック・" +
        "\r\nメニューに現在のデスクトップだけ" +
        "\r\nに適用する「デスクトップに適用" +
        "\r\nする」を表示する。");
      TipA.SetTooltip(tsmiMenuMyDtPrepare, "マイ・デスクトップの右クリック・" +
        "\r\nメニューを事前に準備する。非設定" +
        "\r\nではメニューを開く直前に準備する。");
      TipA.SetTooltip(tsmiDtIconShProc, "表示したまま行うデスクトップ・アイ" +
        "\r\nコンへの操作を設定する。非表示" +
        "\r\nで行うと高速だがチラつく。時間が" +
        "\r\nかからない処理は、この設定に係" +
        "\r\nわらず表示したまま行う。");
      TipA.SetTooltip(tsmiDtIconShApply, "デスクトップ切り替え時等");
      TipA.SetTooltip(tsmiDtIconShMove, "移動と格子に合わせて移動。");
      TipA.SetTooltip(tsmiDtIconShSwHide, "選択したアイコンの非表示" +
        "\r\n切り替えを含む。");
      TipA.SetTooltip(tsmiShowTipDetail, "ツールチップで詳細を表示する。" +
        "\r\n（デスクトップ切り替えボタン、背景" +
        "\r\n画像入力ダイアログの画像表示など）");
      TipA.SetTooltip(tsmiTtShowAlways, "対象がアクティブでなく" +
        "\r\nても常に表示する。");
      TipA.SetTooltip(tsmiTtNotHideMouseIn, "ツールチップ上にマウスが在る" +
        "\r\n場合は閉じない。");
      TipA.SetTooltip(tsmiTtNotHideDuration, "対象の上にマウスが在る内は" +
        "\r\n時間が経過しても閉じない。");
      TipA.SetTooltip(tsmiTtLeft, "マウスがツールチップの左に" +
        "\r\nなる位置に表示する。");
      TipA.SetTooltip(tsmiTtMenuSame, "メニューのツールチップ表示" +
        "\r\n位置も同じ設定にする。");
      TipA.SetTooltip(tsmiPanelDtStgsMode, "解除時はデスクトップ設定モード");
      TipA.SetTooltip(tsmiStartPanel, "引数 -stay での起動時にパネルを起動する" +
        "\r\n(表示はしない)。起動時にデスクトップ背景" +
        "\r\nやアイコンを前回終了時に復元したい場合" +
        "\r\nや初回パネル表示を早くしたい場合用。");
      TipA.SetTooltip(tsmiApplyViewPanelStartIf, "パネル開始時にデスクトップ背景、デスク" +
        "\r\nトップ・アイコンが前回終了時と異なって" +
        "\r\nいたら戻す。非設定ではデスクトップ背景" +
        "\r\n自動登録、アイコンのデスクトップごとの" +
        "\r\n設定に従う。");
      TipA.SetTooltip(tsmiReadImagePanelStart, "パネル開始時に画像キャッシュに画像をすべて" +
        "\r\n読み込む。非設定時は必要時に読み込む。" +
        "\r\n通常、起動に時間がかかるが、最初の画像" +
        "\r\nダイアログ表示は速くなる。");
      TipA.SetTooltip(tsmiSlideShow, "スライドショーの利用を前提として処理する。" +
       "\r\n（但し Windows 標準のスライドショーでは" +
       "\r\nデスクトップ背景変化時にスライドショーが" +
       "\r\n停止するようで併用できない模様）");
      TipA.SetTooltip(tsmiSerializeBin,
        "設定とデータのファイルへの保存をバイナリに" +
       "\r\nして起動速度を短縮する。反面、エディタ等" +
       "\r\nで値の確認や編集ができなくなる。" +
       "\r\n読み込むファイルは、この値に関わらず、バ" +
       "\r\nイナリが在る場合はバイナリが優先される。");
      TipA.SetTooltip(tsmiSaveStgsPrev, "設定更新前に旧設定を後部に Prev" +
         "\r\nを付けたファイルに保存する。");
      TipA.SetTooltip(tsTbMyDtBankSize, "使用するマイ・デスクトップのバンク数（登録する" +
        "\r\nデスクトップ・セットの数）。2 以上を指定すると" +
        "\r\nマイ・デスクトップの右クリックメニューで使用" +
        "\r\nするバンクを選択できるようになる。");
      TipA.SetTooltip(tsTbOpacity, "パネル表示の不透明度。" +
        "\r\n0 から 1.0 の範囲。");
      TipA.SetTooltip(tsTbAvertAniMax, "色アニメーション回避用ファイルの最大数で" +
        "\r\n起動時に超えていると未使用を削除する。" +
        "\r\n0 以下では削除しない。");
      TipA.SetTooltip(tsTbGetDtViewDelay,
        "デスクトップ背景変化検出から値取得までの" +
        "\r\n遅れ時間[ミリ秒]。短すぎると不要なパネル" +
        "\r\n再描画が生じ、長すぎると応答が遅れるが" +
        "\r\n影響はボタン表示だけで限定的。");
      TipA.SetTooltip(tsTbIconHideMvDelay,
        "デスクトップ・アイコン個別非表示で非表示の" +
        "\r\n移動先にパネル位置を指定した時、パネル移動" +
        "\r\n後にアイコンを移動するまでの遅れ時間[ミリ秒]。");
      TipA.SetTooltip(tsTbBrightLevel,
        "明るいかどうかの判定基準値 Perceived" +
        "\r\nBrightness 0 から 1.0 の範囲で指定。" +
        "\r\nボタンの文字色、輪郭色、表示色、等を" +
        "\r\n決めるのに使用。" +
        "\r\n（注）再起動する。");
      TipA.SetTooltip(tsTbHideDealy,
        "パネル外にマウスが移動してからパネルを" +
        "\r\n閉じるまでの時間[ミリ秒]。");
      TipA.SetTooltip(tsTbImageCacheMax, "背景画像キャッシュ(履歴)項目数の最大");
      TipA.SetTooltip(tsTbImageCacheImgSz, "画像ダイアログとボタンへの表示用に保持する" +
        "\r\n画像の幅または高さの最小。画素数で指定。" +
        "\r\n表示より小さ過ぎると不鮮明になり、大き過ぎ" +
        "\r\nると不必要に処理時間がかかる。" +
        "\r\n（注）値を大きくした場合再起動する。");
      TipA.SetTooltip(tsTbTipPathLenMax, "ツールチップでのパス表示文字数の最大。" +
          "\r\nパスの文字数がこの値を超えると 3 文字目" +
          "\r\nから超えた分が … で置き替わる。");
      TipA.SetTooltip(tsmiDevSet, "テキスト・ボックスの設定値を読み取る。" +
        "\r\nテキスト・ボックスで [Enter] でも可。" +
        "\r\n（注）項目によっては再起動する。");
    }
    /// <summary> ツールチップ表示中 </summary>
    void OnMenuShowTip(
      object sender, out string sTitle, out string sText, out TooltipA.SHSTOCKICONID? eSIID)
    {
      // Title and icon are always left null. Only tsmiSwitchDefault gets text, and every other
      // sender gets null text.
      sTitle = null;
      eSIID = null;
      if (sender == tsmiSwitchDefault)
      {
        // The text ends with a description of oDefaultView produced by DtViewAndIconText at
        // display time.
        sText = "背景が指定されていないデスクトップでは、既定の背景を" +
          "\r\n使用します。現在設定されている既定の背景は次の通り。" +
          "\r\n" + DtViewAndIconText(oDefaultView, false, false);
      }
      else { sText = null; }
    }
    #endregion プロパティ設定

    #region パネル背景処理

    /// <summary> 色背景情報を複製したインスタンスを作成 </summary>
    internal static CColor NewCColor(CColor view)
    {
      // Copies Argb, Name and Palette into a new instance, and any other member of CColor keeps
      // its default. view must not be null.
      CColor c = new CColor();
      c.Argb = view.Argb;
      c.Name = view.Name;
      c.Palette = view.Palette;
      return c;
    }
    /// <summary> 画像背景情報を複製したインスタンスを作成 </summary>
    internal static CImage NewCImage(CImage view)
    {
      // Copies File, Style and Tile into a new instance. view must not be null.
      CImage c = new CImage();
      c.File = view.File;
      c.Style = view.Style;
      c.Tile = view.Tile;
      return c;
    }
    /// <summary> 色変化回避処理終了 </summary>
    internal void EndAvertAnimation()
    {
      // Watching is switched off before the current view is checked and the color is restored.
      WatchWallpaperAndDtIcon(false);

      // 引き続き後処理： 色変化回避で問題となる色背景を戻す
      if (CurrentDesktopView(false, true) is CImage oMove
          && String.Compare(oMove.File, ColorToImageFile, true) == 0)
      {
        // Reached only when the current view is an image whose file matches ColorToImageFile
        // ignoring case. If ColorToImageView is null, nothing is restored.
        if (ColorToImageView != null)
        {
          // The saved ARGB value is turned back into a Color and applied as a plain color
          // background.
          Program.SetSimpleColor(Color.FromArgb(ColorToImageView.Argb), true, true, false);
        }
      }
    }
    #endregion パネル背景処理

    #region メニュー処理

    #region パネル表示設定入力処理
    /// <summary> float 読取 </summary>
    static bool ParseFloat(
      ToolStripItem tsi, bool last, ref float value, float min, float max, ref bool update, string name)
    {
      // The text is taken from sLast(tsi) when last is true, otherwise from tsi.Text, and is
      // normalized first. A null format provider means the current culture decides the decimal and
      // group separators.
      float v;
      string s = Program.NormalizeString(last ? sLast(tsi) : tsi.Text);
      string b;
      if (float.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, null, out v))
      {
        // min == max turns off the range check; for example min = max = 0 accepts any float.
        // Otherwise both bounds are inclusive.
        if ((min == max) || ((v >= min) && (v <= max)))
        {
          // The flag is OR-ed, so it is never cleared here. With value 1.0, input "1.0" leaves
          // update unchanged, while "1.5" sets it and stores 1.5.
          update |= value != v;
          value = v;
          return true;
        }
        b = "値が範囲外です。値: " + v + "\r\n範囲: " + min + " から " + max;
      }
      else
      {
        b = "値が不正で読み取れません。値: " + s;
      }
      // A null name suppresses the error tip entirely. An empty name shows the message without a
      // prefix. Either way value is left unchanged on failure.
      if (name != null) { ShowErrorTip.Invoke(DtPanel, (name == "" ? null : name) + b); }
      return false;
    }
    /// <summary> double 読取 </summary>
    static bool ParseDouble(
      ToolStripItem tsi, bool last, ref double value, double min, double max, ref bool update, string name)
    {
      // Same rules as ParseFloat (source text, range bypass when min == max, OR-ed update flag,
      // error handling) applied to double.
      double v;
      string s = Program.NormalizeString(last ? sLast(tsi) : tsi.Text);
      string b;
      if (double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, null, out v))
      {
        if ((min == max) || ((v >= min) && (v <= max)))
        {
          update |= value != v;
          value = v;
          return true;
        }
        b = "値が範囲外です。値: " + v + "\r\n範囲: " + min + " から " + max;
      }
      else
      {
        b = "値が不正で読み取れません。値: " + s;
      }
      if (name != null) { ShowErrorTip.Invoke(DtPanel, (name == "" ? null : name) + b); }
      return false;
    }
    /// <summary> 整数値読取 </summary>
    internal static bool ParseInt(
      ToolStripItem tsi, bool last, ref int value, int min, int max, ref bool update, string name)
    {
      // Integer style with thousands allowed: under a culture with comma grouping, "1,200" parses
      // as 1200, while "12.5" fails and shows the unreadable-value message.
      string s = Program.NormalizeString(last ? sLast(tsi) : tsi.Text);
      string b;
      int n;
      if (int.TryParse(s, NumberStyles.Integer | NumberStyles.AllowThousands, null, out n))
      {
        if ((min == max) || ((n >= min) && (n <= max)))
        {
          update |= value != n;
          value = n;
          return true;
        }
        // The bounds are shown with group separators, for example 1920 as "1,920". The rejected
        // value is shown unformatted.
        b = "値が範囲外です。値: " + n + "\r\n範囲: " + min.ToString("#,0") + " から " + max.ToString("#,0");
      }
      else
      {
        b = "値が不正で読み取れません。値: " + s;
      }
      if (name != null) { ShowErrorTip.Invoke(DtPanel, (name == "" ? null : name) + b); }
      return false;
    }
    /// <summary> パネル ツール・ボタンの文字の読取 </summary>
    bool ReadToolText(ref bool update)
    {
      // Null or whitespace-only input falls back to ToolBtTextDefault. TrimStart is enough here
      // because a string of only spaces trims to empty.
      string sText = sSecond(tsTbToolBtText);
      if (sText == null || sText.TrimStart() == "") { sText = ToolBtTextDefault; }
      string[] sa = sText == null ? null : sText.Split(',');
      // The comma-separated count must equal the number of tool buttons. Empty items count, so
      // "a,,b" has three. On a mismatch nothing is stored and false is returned.
      if (sa == null || sa.Length != oaToolBts.Length)
      {
        ShowErrorTip.Invoke(this,
          TsiName(tsTbToolBtText) + " の項目数が合いません。値: " + sText);
        return false;
      }
      // The text and its split array are replaced together, and only when the text changed, so
      // update is set only on a real change.
      if (oSave.ToolBtText != sText)
      {
        oSave.ToolBtText = sText;
        ToolBtTextSa = sa;
        update = true;
      }
      return true;
    }
    /// <summary> パネル幅最大読取 </summary>
    bool ReadWidthMax(ref bool update)
    {
      // The range runs from nWidthMin to the working-area width of the screen that holds this
      // form, and the parsed value goes directly into BtConfig.WidthMax.
      if (!ParseInt(
            tstbWidthMax, false, ref BtConfig.WidthMax, nWidthMin,
            Screen.FromControl(this).WorkingArea.Width, ref update, "パネル幅の最大"))
      {
        // On failure neither the scaled width nor the minimum button size is touched.
        return false;
      }
      // The DPI-scaled copy is refreshed before SetBtSizeMinIf runs, keeping both width fields in
      // step.
      BtConfig.WidthMaxScl = DpiScl(BtConfig.WidthMax);
      SetBtSizeMinIf();
      return true;
    }
    /// <summary> デスクトップ切替ボタンの名前入力/既定名変更処理 </summary>
    bool ReadAndSetBtName(bool reset)
    {
      // menuOpening.Tag must hold the boxed int index of the button whose menu opened, and it
      // selects the desktop to rename.
      int nIdxMenu = (int)menuOpening.Tag;
      // With reset, null is passed as the name instead of the text box contents.
      bool b = SetDesktopName(
        loDtButton[nIdxMenu].Desktop,
        reset ? null : tstbBtName.Text);
      if (b) // 更新した
      {
        // The panel is redrawn only when it is visible.
        if (this.Visible) { UpdateDesktopPanel(); }
        // 現在デスクトップならタスクバー見出し更新
        DtIndex nDtCurrent = oSave.DtStgsMode
          ? MyDtItem.CurrentIndex : Program.CurrentDesktopIndex;
        // In desktop settings mode the current index comes from MyDtItem, otherwise from the
        // virtual desktop. The taskbar text is refreshed only when the renamed desktop is the
        // current one.
        if (nIdxMenu == nDtCurrent) { SetTaskbarText(); }

        // In settings mode the My Desktop menu is rebuilt after the rename.
        if (oSave.DtStgsMode) { SetMenuMyDesktop(); }
      }
      return b;
    }
    /// <summary> 保存した書式でフォントメニュー初期化 </summary>
    void InitTsmiFont()
    {
      // Six parallel arrays follow the order of atsmi. Default, menu, icon and tooltip fonts come
      // from Program.oSave, while the tool button and button fonts come from this form's oSave.
      ToolStripMenuItem[] atsmi = new ToolStripMenuItem[]
      {
        tsmiDefaultFont, tsmiToolBtFont, tsmiBtFont, tsmiMenuFont, tsmiIconFont, tsmiTooltipFont
      };
      Program.CSave oSave1 = Program.oSave;
      float[] af =
      {
        oSave1.DefaultFontSize, oSave.ToolBtFontSize, oSave.BtFontSize,
        oSave1.MenuFontSize, oSave1.IconFontSize, oSave1.Tooltip.FontSize
      };
      string[] astrFonts =
      {
        oSave1.DefaultFont, oSave.ToolBtFont, oSave.BtFont,
        oSave1.MenuFont, oSave1.IconFont, oSave1.Tooltip.Font
      };
      FontStyle[] aft =
      {
        oSave1.DefaultFontStyle, oSave.ToolBtFontStyle, oSave.BtFontStyle,
        oSave1.MenuFontStyle, oSave1.IconFontStyle, oSave1.Tooltip.FontStyle
      };
      int nN = astrFonts.Length;
      int[] aIndex = new int[nN];
      for (int i = 0; i < nN; i++)
      {
        string sFont = astrFonts[i];
        // The saved font name is searched in fonts by exact match. A name that is not found maps
        // to index 0, which SetTsmiFont displays as the default.
        int n = Array.FindIndex(fonts, f => f == sFont);
        if (n == -1) { n = 0; } // 既定
        aIndex[i] = n;
        ToolStripMenuItem ctsmi1 = atsmi[i];
        string sAccessKey;
        // MenuText returns the item's access key, which is stored in the tag so SetTsmiFont can
        // append it later.
        MenuText(ctsmi1, out sAccessKey);
        ctsmi1.Tag = new CFont()
        {
          Name = TsiName(ctsmi1),
          AccessKey = sAccessKey,
          Size = af[i],
          Index = n,
          Style = aft[i]
        };
        SetTsmiFont(ctsmi1);
      }
    }
    /// <summary> 現在のフォント読取、メニュー表示設定 </summary>
    void SetTsmiFont(ToolStripItem tsmi)
    {
      // Tag must hold the CFont set by InitTsmiFont, or the cast throws. Index 0 and size 0 both
      // mean default: the default-font item shows FontDefaultDefault, and the other items show
      // Program.FontDefault.
      CFont cf = (CFont)tsmi.Tag;
      string sIndex = cf.Index == 0
        ? "既定(" + ((tsmi == tsmiDefaultFont
          ? Program.FontDefaultDefault : Program.FontDefault).Name) + ")"
        : fonts[cf.Index];
      string sSizePt = cf.Size == 0
        ? "既定(" + ((tsmi == tsmiDefaultFont
          ? Program.FontDefaultDefault : Program.FontDefault).SizeInPoints) + ")"
        : cf.Size.ToString();
      // A style value of 0 (regular) adds nothing to the text.
      string sStyle = (int)cf.Style == 0 ? null : ", " + cf.Style;
      // For example, Name "N", Index 0, Size 10.5 and Style Bold give "N 既定(name), 10.5, Bold",
      // where name is the name of the default font.
      string sText = cf.Name + ' ' + sIndex + ", " + sSizePt + sStyle;
      // The access key is appended only when menu access keys are not disabled, that is, when
      // MenuAccessKey is nonzero.
      if ((int)Program.oSave.MenuAccessKey != 0) { sText += " " + cf.AccessKey; }
      tsmi.Text = sText;
    }
    #endregion パネル表示設定入力処理
    #endregion メニュー処理
  }
}
