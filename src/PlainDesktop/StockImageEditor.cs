/*
 * Editor form for saved images. It holds a flow panel of entries, separate edit, location and size
 * context menus, a status label and save and cancel buttons.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PlainDesktop;

/// <summary>
/// 保存する画像のサイズと位置の編集画面（デザイナー部分の相方）
/// </summary>
internal partial class StockImageEditor : Form
{
    /// <summary>
    /// Edit-menu items: add, delete and open folder, then a separator before delete-all and reset.
    /// </summary>
    private ContextMenuStrip cmsEdit;
    private ToolStripMenuItem tsmiAdd;
    private ToolStripMenuItem tsmiDelete;
    private ToolStripMenuItem tsmiOpenDir;
    private ToolStripSeparator tss01;
    private ToolStripMenuItem tsmiAllDelete;
    private ToolStripMenuItem tsmiReset;
    /// <summary>
    /// Location and size each have their own menu with their own opening and item-click handlers.
    /// </summary>
    private ContextMenuStrip cmsLocation;
    private ContextMenuStrip cmsSize;
    private FlowLayoutPanel flpPanel;
    private StatusStrip ssMessage;
    private ToolStripStatusLabel tsslMessage;
    private Button btSave;
    private Button btCancel;
    private Panel pnButtons;

    internal StockImageEditor()
    {
        InitializeComponent();
    }

    /// <summary>
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // components is disposed only on an explicit dispose. base.Dispose runs in both cases and
        // releases the form's own resources.
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    private void CmsEditOpening(object sender, CancelEventArgs e)
    {
    }

    private void CmsEditItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
    }

    private void CmsLocationOpening(object sender, CancelEventArgs e)
    {
    }

    private void CmsLocationItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
    }

    private void CmsSizeOpening(object sender, CancelEventArgs e)
    {
    }

    private void CmsSizeItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
    }

    private void ControlDragDrop(object sender, DragEventArgs e)
    {
    }

    private void ControlDragEnter(object sender, DragEventArgs e)
    {
    }
}
