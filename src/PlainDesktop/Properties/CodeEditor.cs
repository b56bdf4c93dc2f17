/*
 * Form for editing a list of named rules in lvRules, with save and cancel buttons, a template
 * panel and a status-bar message. All list edits go through cmsMenu. A right-click opens it. The
 * Delete and F2 keys reach the same item-click handler by building a ToolStripItemClickedEventArgs
 * for the matching item. Add inserts a blank item and starts label editing on it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PlainDesktop.Properties;

/// <summary>
/// ルール文の編集画面（デザイナー部分の相方）
/// </summary>
internal sealed partial class CodeEditor : Form
{
    private Panel pnButtons;
    private Button btCancel;
    private Button btSave;
    private SplitContainer splitter;
    private ListView lvRules;
    private ColumnHeader chRuleName;
    private FlowLayoutPanel pnTemplates;
    private ContextMenuStrip cmsMessage;
    private StatusStrip ssMessage;
    private ToolStripStatusLabel tsslMessage;
    private ContextMenuStrip cmsMenu;
    private ToolStripMenuItem tsmiEdit;
    private ToolStripMenuItem tsmiAdd;
    private ToolStripMenuItem tsmiRemove;
    private ToolStripMenuItem tsmiReset;

    /// <summary>
    /// LabelEdit is set after InitializeComponent so that BeginEdit in the menu handler can open
    /// the in-place editor.
    /// </summary>
    internal CodeEditor()
    {
        InitializeComponent();
        lvRules.LabelEdit = true;
    }

    /// <summary>
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // components is disposed only on an explicit dispose. base.Dispose runs in both cases.
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// 保存：btSave の DialogResult.OK で閉じる。
    /// </summary>
    private void BtSaveClick(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Delete maps to Remove and F2 to Edit; other keys are ignored. The handler returns by itself
    /// when nothing is selected.
    /// </summary>
    private void LvRulesKeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Delete) CmsMenuItemClicked(cmsMenu, new ToolStripItemClickedEventArgs(tsmiRemove));
        else if (e.KeyCode == Keys.F2) CmsMenuItemClicked(cmsMenu, new ToolStripItemClickedEventArgs(tsmiEdit));
    }

    /// <summary>
    /// 右クリックでメニュー表示
    /// </summary>
    private void LvRulesMouseDown(object sender, MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Right) cmsMenu.Show(lvRules, e.Location);
    }

    private void CmsMessageClosing(object sender, ToolStripDropDownClosingEventArgs e)
    {
    }

    private void CmsMessageOpening(object sender, CancelEventArgs e)
    {
        // Cancels opening when the message menu has no items, so an empty menu never appears.
        e.Cancel = cmsMessage.Items.Count == 0;
    }

    /// <summary>
    /// 選択行が無ければ編集・削除不可
    /// </summary>
    private void CmsMenuOpening(object sender, CancelEventArgs e)
    {
        // Only Edit and Remove depend on a selection. Add stays enabled because it appends at the
        // end when nothing is selected.
        bool sel = lvRules.SelectedItems.Count > 0;
        tsmiEdit.Enabled = sel;
        tsmiRemove.Enabled = sel;
    }

    private void CmsMenuItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
        // Only the first selected item is used; further selected items are ignored.
        ListViewItem lvi = lvRules.SelectedItems.Count > 0 ? lvRules.SelectedItems[0] : null;
        if (e.ClickedItem == tsmiAdd)
        {
            var add = new ListViewItem();
            // Inserts before the selection or at the end. Example: with three items and index 1
            // selected, the new item takes index 1 and the old one moves to 2.
            lvRules.Items.Insert(lvi == null ? lvRules.Items.Count : lvi.Index, add);
            add.Selected = true;
            // Works because the constructor set LabelEdit to true.
            add.BeginEdit();
        }
        else if (lvi == null) return;
        else if (e.ClickedItem == tsmiEdit) lvi.BeginEdit();
        else if (e.ClickedItem == tsmiRemove) lvi.Remove();
    }

    private void CodeEditorShown(object sender, EventArgs e)
    {
    }
}
