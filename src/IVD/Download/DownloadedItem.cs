/*
 * Shows one downloaded media task as a list row: title, site icon, thumbnail, media details and a
 * single Convert/Cancel button that runs a MediaConverter for the task. Task-state changes arrive
 * through TaskItem_TaskItemChanged, which marshals Update onto the UI thread; Update calls
 * UpdateView and UpdateMode, which choose between the info page and the progress page.
 * IUpdatable.UpdateAll refreshes everything else: thumbnail, mode, playlist header and title row.
 * Converter notifications return through Converter_Notify, which advances the state from Running
 * to Running2 to Completed and estimates the remaining time. Renaming swaps the title label for an
 * edit box, and Save then renames the file on disk.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using BRARIRA.BaseUI;

using TaskManager;

using VideoConvert.Dialogs;
using WUL.Ctrls;
using WUL.Localization;

using VideoConverter.BaseUI;

namespace VideoConverter.Download
{
    
    public partial class DownloadedItem : BaseViewItem, IUpdatable, IMediaInfoOwner
    {
        #region Win Controls Initialize

        /// <summary>
        /// Designer components are released only on explicit disposal; the base cleanup runs in
        /// both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            } // end if
            base.Dispose(disposing);
        }

        private GButton btnPlaylist;
        private GLabel lblGroupName;
        private GButton btnRemove;
        private GPanel pnlItem;
        private GEdit editBox;
        private GLabel lblTitle;
        private GImage imgThumb;
        private GPanel pnlPlayMedia;
        private GButton btnPlay;
        private GWizardControl workPages;
        private GWizardPage normalPage;
        private GImage imgDuration;
        private GImage imgSize;
        private GImage imgFormat;
        private GImage imgResolution;
        private GLabel lblDuration;
        private GLabel lblSize;
        private GLabel lblFormat;
        private GLabel lblResolution;
        private GLabel lblTaskState;
        private GWizardPage processPage;
        private GProgressBar progress;
        private GLabel lblProcessDesc;
        private GLabel lblFormat2;
        private GButton lblSubtitle;
        private GButton lblSelectResolution;
        private GImage imgTitleLine;
        private GImage imgSite;
        private GImage imgPlaylistIcon;
        private GImage imgItemLine;
        private GButton btnEditTitle;
        private GButton btnOpenFolder;
        private GButton btnCancel;

        private IContainer components = null;
        /// <summary>
        /// Playlist group this item belongs to, or null when it stands alone. Assign it through the
        /// Group setter so the group's child list stays in step.
        /// </summary>
        private GripItem group;
        /// <summary>
        /// Written through IUpdatable.Coverd; UpdatePlaylist hides the whole item while it is true.
        /// </summary>
        private bool isCoverd;
        /// <summary>
        /// True while the edit box replaces the title label; UpdateView hides the rename button
        /// during that time.
        /// </summary>
        private bool editingName;
        /// <summary>
        /// Wraps this item's own header controls; its labels receive the group name and the item
        /// count.
        /// </summary>
        private PlaylistView playlistView;
        /// <summary>
        /// Environment.TickCount in milliseconds when conversion began; Converter_Notify measures
        /// elapsed time from it.
        /// </summary>
        private long beginConvertTime;
        /// <summary>
        /// Created on each Build. Cancel is routed to it, and the Converting property also requires
        /// it to be non-null.
        /// </summary>
        private MediaConverter converter;

        /// <summary>
        /// Builds the control tree: pnlItem holds the title row and workPages, whose normalPage
        /// shows media details and whose processPage shows progress; btnCancel, pnlPlayMedia and
        /// the bottom line sit directly on the item.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnPlaylist = new WUL.Ctrls.GButton();
            this.lblGroupName = new WUL.Ctrls.GLabel();
            this.btnRemove = new WUL.Ctrls.GButton();
            this.pnlItem = new WUL.Ctrls.GPanel();
            this.editBox = new WUL.Ctrls.GEdit();
            this.lblTitle = new WUL.Ctrls.GLabel();
            this.imgThumb = new WUL.Ctrls.GImage();
            this.workPages = new WUL.Ctrls.GWizardControl();
            this.normalPage = new WUL.Ctrls.GWizardPage();
            this.imgDuration = new WUL.Ctrls.GImage();
            this.imgSize = new WUL.Ctrls.GImage();
            this.imgFormat = new WUL.Ctrls.GImage();
            this.imgResolution = new WUL.Ctrls.GImage();
            this.lblDuration = new WUL.Ctrls.GLabel();
            this.lblSize = new WUL.Ctrls.GLabel();
            this.lblFormat = new WUL.Ctrls.GLabel();
            this.lblResolution = new WUL.Ctrls.GLabel();
            this.lblTaskState = new WUL.Ctrls.GLabel();
            this.processPage = new WUL.Ctrls.GWizardPage();
            this.progress = new WUL.Ctrls.GProgressBar();
            this.lblProcessDesc = new WUL.Ctrls.GLabel();
            this.lblFormat2 = new WUL.Ctrls.GLabel();
            this.imgTitleLine = new WUL.Ctrls.GImage();
            this.imgSite = new WUL.Ctrls.GImage();
            this.imgPlaylistIcon = new WUL.Ctrls.GImage();
            this.btnEditTitle = new WUL.Ctrls.GButton();
            this.btnOpenFolder = new WUL.Ctrls.GButton();
            this.lblSubtitle = new WUL.Ctrls.GButton();
            this.lblSelectResolution = new WUL.Ctrls.GButton();
            this.btnCancel = new WUL.Ctrls.GButton();
            this.pnlPlayMedia = new WUL.Ctrls.GPanel();
            this.btnPlay = new WUL.Ctrls.GButton();
            this.imgItemLine = new WUL.Ctrls.GImage();
            this.pnlItem.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgThumb)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.workPages)).BeginInit();
            this.workPages.SuspendLayout();
            this.normalPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgDuration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgFormat)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgResolution)).BeginInit();
            this.processPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgTitleLine)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgSite)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgPlaylistIcon)).BeginInit();
            this.pnlPlayMedia.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgItemLine)).BeginInit();
            this.SuspendLayout();
            // 
            // btnPlaylist
            // 
            this.btnPlaylist.BackgroundSkin = "BtnPlaylist(Collapse)";
            this.btnPlaylist.Location = new System.Drawing.Point(12, 12);
            this.btnPlaylist.Name = "btnPlaylist";
            this.btnPlaylist.Size = new System.Drawing.Size(11, 11);
            this.btnPlaylist.TabIndex = 15;
            this.btnPlaylist.Click += new System.EventHandler(this.DownloadedItem_DoubleClick);
            // 
            // lblGroupName
            // 
            this.lblGroupName.AutoEllipsis = true;
            this.lblGroupName.AutoSize = true;
            this.lblGroupName.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(177)))), ((int)(((byte)(177)))));
            this.lblGroupName.Location = new System.Drawing.Point(32, 9);
            this.lblGroupName.MaximumSize = new System.Drawing.Size(600, 0);
            this.lblGroupName.Name = "lblGroupName";
            this.lblGroupName.Size = new System.Drawing.Size(197, 16);
            this.lblGroupName.TabIndex = 16;
            this.lblGroupName.Text = "列表: Anonymous on World War";
            this.lblGroupName.WordWrap = false;
            // 
            // btnRemove
            // 
            this.btnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRemove.BackgroundSkin = "btnItemClose";
            this.btnRemove.Location = new System.Drawing.Point(883, 1);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(16, 16);
            this.btnRemove.TabIndex = 14;
            this.btnRemove.Visible = false;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // pnlItem
            // 
            this.pnlItem.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlItem.DockWithMargin = true;
            this.pnlItem.GControls.Add(this.editBox);
            this.pnlItem.GControls.Add(this.lblTitle);
            this.pnlItem.GControls.Add(this.imgThumb);
            this.pnlItem.GControls.Add(this.workPages);
            this.pnlItem.GControls.Add(this.imgTitleLine);
            this.pnlItem.GControls.Add(this.imgSite);
            this.pnlItem.GControls.Add(this.imgPlaylistIcon);
            this.pnlItem.GControls.Add(this.btnEditTitle);
            this.pnlItem.GControls.Add(this.btnOpenFolder);
            this.pnlItem.GControls.Add(this.lblSubtitle);
            this.pnlItem.GControls.Add(this.lblSelectResolution);
            this.pnlItem.Location = new System.Drawing.Point(0, 34);
            this.pnlItem.Margin = new System.Windows.Forms.Padding(0, 32, 0, 0);
            this.pnlItem.Name = "pnlItem";
            this.pnlItem.Size = new System.Drawing.Size(900, 79);
            this.pnlItem.TabIndex = 28;
            // 
            // editBox
            // 
            this.editBox.BackColor = System.Drawing.Color.Transparent;
            this.editBox.Location = new System.Drawing.Point(199, 9);
            this.editBox.Name = "editBox";
            this.editBox.Padding = new System.Windows.Forms.Padding(0, 0, 0, -5);
            this.editBox.Size = new System.Drawing.Size(100, 16);
            this.editBox.TabStop = true;
            this.editBox.Visible = false;
            this.editBox.TextChanged += new System.EventHandler(this.editBox_TextChanged);
            this.editBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.editBox_KeyDown);
            this.editBox.Enter += new System.EventHandler(this.editBox_Enter);
            this.editBox.Leave += new System.EventHandler(this.editBox_Leave);
            // 
            // lblTitle
            // 
            this.lblTitle.AutoEllipsis = true;
            this.lblTitle.AutoSize = true;
            this.lblTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(177)))), ((int)(((byte)(177)))));
            this.lblTitle.Location = new System.Drawing.Point(199, 12);
            this.lblTitle.MaximumSize = new System.Drawing.Size(420, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(71, 16);
            this.lblTitle.TabIndex = 26;
            this.lblTitle.Text = "Media Title";
            this.lblTitle.WordWrap = false;
            this.lblTitle.TextChanged += new System.EventHandler(this.lblTitle_TextChanged);
            this.lblTitle.LocationChanged += new System.EventHandler(this.lblTitle_LocationChanged);
            this.lblTitle.SizeChanged += new System.EventHandler(this.lblTitle_SizeChanged);
            // 
            // imgThumb
            // 
            this.imgThumb.ImageLocation = "";
            this.imgThumb.Location = new System.Drawing.Point(30, 6);
            this.imgThumb.Name = "imgThumb";
            this.imgThumb.Size = new System.Drawing.Size(126, 70);
            this.imgThumb.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.imgThumb.SkinName = "ImgThumbnail(Video)";
            this.imgThumb.TabIndex = 27;
            // 
            // workPages
            // 
            this.workPages.ActivePage = this.normalPage;
            this.workPages.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.workPages.Location = new System.Drawing.Point(180, 32);
            this.workPages.Name = "workPages";
            this.workPages.Pages.AddRange(new WUL.Ctrls.GWizardPage[] {
            this.normalPage,
            this.processPage});
            this.workPages.Size = new System.Drawing.Size(675, 45);
            this.workPages.TabIndex = 28;
            this.workPages.TabStop = true;
            // 
            // normalPage
            // 
            this.normalPage.GControls.Add(this.imgDuration);
            this.normalPage.GControls.Add(this.imgSize);
            this.normalPage.GControls.Add(this.imgFormat);
            this.normalPage.GControls.Add(this.imgResolution);
            this.normalPage.GControls.Add(this.lblDuration);
            this.normalPage.GControls.Add(this.lblSize);
            this.normalPage.GControls.Add(this.lblFormat);
            this.normalPage.GControls.Add(this.lblResolution);
            this.normalPage.GControls.Add(this.lblTaskState);
            this.normalPage.Location = new System.Drawing.Point(0, 0);
            this.normalPage.Name = "normalPage";
            this.normalPage.Size = new System.Drawing.Size(675, 45);
            this.normalPage.TabStop = false;
            // 
            // imgDuration
            // 
            this.imgDuration.Location = new System.Drawing.Point(258, 14);
            this.imgDuration.Name = "imgDuration";
            this.imgDuration.Size = new System.Drawing.Size(16, 16);
            this.imgDuration.SkinName = "MediaInfo(Duration)";
            this.imgDuration.TabIndex = 3;
            // 
            // imgSize
            // 
            this.imgSize.Location = new System.Drawing.Point(380, 14);
            this.imgSize.Name = "imgSize";
            this.imgSize.Size = new System.Drawing.Size(16, 16);
            this.imgSize.SkinName = "MediaInfo(Size)";
            this.imgSize.TabIndex = 4;
            // 
            // imgFormat
            // 
            this.imgFormat.Location = new System.Drawing.Point(3, 14);
            this.imgFormat.Name = "imgFormat";
            this.imgFormat.Size = new System.Drawing.Size(16, 16);
            this.imgFormat.SkinName = "MediaInfo(Format)";
            this.imgFormat.TabIndex = 5;
            // 
            // imgResolution
            // 
            this.imgResolution.Location = new System.Drawing.Point(133, 14);
            this.imgResolution.Name = "imgResolution";
            this.imgResolution.Size = new System.Drawing.Size(16, 16);
            this.imgResolution.SkinName = "MediaInfo(Resolution)";
            this.imgResolution.TabIndex = 6;
            this.imgResolution.Visible = false;
            // 
            // lblDuration
            // 
            this.lblDuration.AutoSize = true;
            this.lblDuration.Location = new System.Drawing.Point(278, 15);
            this.lblDuration.Name = "lblDuration";
            this.lblDuration.Size = new System.Drawing.Size(60, 16);
            this.lblDuration.TabIndex = 7;
            this.lblDuration.Text = "00:21:00";
            this.lblDuration.WordWrap = false;
            // 
            // lblSize
            // 
            this.lblSize.AutoSize = true;
            this.lblSize.Location = new System.Drawing.Point(400, 15);
            this.lblSize.Name = "lblSize";
            this.lblSize.Size = new System.Drawing.Size(54, 16);
            this.lblSize.TabIndex = 8;
            this.lblSize.Text = "71.2 MB";
            this.lblSize.WordWrap = false;
            // 
            // lblFormat
            // 
            this.lblFormat.AutoSize = true;
            this.lblFormat.Location = new System.Drawing.Point(23, 15);
            this.lblFormat.Name = "lblFormat";
            this.lblFormat.Size = new System.Drawing.Size(32, 16);
            this.lblFormat.TabIndex = 9;
            this.lblFormat.Text = "MP4";
            this.lblFormat.WordWrap = false;
            // 
            // lblResolution
            // 
            this.lblResolution.AutoSize = true;
            this.lblResolution.Location = new System.Drawing.Point(153, 15);
            this.lblResolution.Name = "lblResolution";
            this.lblResolution.Size = new System.Drawing.Size(36, 16);
            this.lblResolution.TabIndex = 10;
            this.lblResolution.Text = "720P";
            this.lblResolution.WordWrap = false;
            // 
            // lblTaskState
            // 
            this.lblTaskState.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblTaskState.AutoSize = true;
            this.lblTaskState.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.lblTaskState.Location = new System.Drawing.Point(3, 28);
            this.lblTaskState.Name = "lblTaskState";
            this.lblTaskState.Size = new System.Drawing.Size(97, 16);
            this.lblTaskState.TabIndex = 13;
            this.lblTaskState.Text = "Task Complete!";
            // 
            // processPage
            // 
            this.processPage.GControls.Add(this.progress);
            this.processPage.GControls.Add(this.lblProcessDesc);
            this.processPage.GControls.Add(this.lblFormat2);
            this.processPage.Location = new System.Drawing.Point(0, 0);
            this.processPage.Name = "processPage";
            this.processPage.Size = new System.Drawing.Size(675, 45);
            this.processPage.TabStop = false;
            // 
            // progress
            // 
            this.progress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progress.Location = new System.Drawing.Point(4, 39);
            this.progress.Name = "progress";
            this.progress.ShowPercent = false;
            this.progress.Size = new System.Drawing.Size(335, 5);
            this.progress.TabStop = false;
            // 
            // lblProcessDesc
            // 
            this.lblProcessDesc.AutoSize = true;
            this.lblProcessDesc.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(164)))), ((int)(((byte)(164)))), ((int)(((byte)(164)))));
            this.lblProcessDesc.Location = new System.Drawing.Point(3, 12);
            this.lblProcessDesc.Name = "lblProcessDesc";
            this.lblProcessDesc.Size = new System.Drawing.Size(55, 16);
            this.lblProcessDesc.TabIndex = 1;
            this.lblProcessDesc.Text = "Waitting";
            // 
            // lblFormat2
            // 
            this.lblFormat2.AutoSize = true;
            this.lblFormat2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(164)))), ((int)(((byte)(164)))), ((int)(((byte)(164)))));
            this.lblFormat2.Location = new System.Drawing.Point(238, 16);
            this.lblFormat2.Name = "lblFormat2";
            this.lblFormat2.Size = new System.Drawing.Size(0, 13);
            this.lblFormat2.TabIndex = 2;
            // 
            // imgTitleLine
            // 
            this.imgTitleLine.Dock = System.Windows.Forms.DockStyle.Top;
            this.imgTitleLine.DockWithMargin = true;
            this.imgTitleLine.Location = new System.Drawing.Point(0, 1);
            this.imgTitleLine.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.imgTitleLine.Name = "imgTitleLine";
            this.imgTitleLine.Size = new System.Drawing.Size(900, 1);
            this.imgTitleLine.SkinName = "ImgLine";
            this.imgTitleLine.TabIndex = 31;
            // 
            // imgSite
            // 
            this.imgSite.Location = new System.Drawing.Point(180, 10);
            this.imgSite.Name = "imgSite";
            this.imgSite.Size = new System.Drawing.Size(16, 16);
            this.imgSite.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.imgSite.SkinName = "ImgDefaultSiteIcon";
            this.imgSite.TabIndex = 40;
            // 
            // imgPlaylistIcon
            // 
            this.imgPlaylistIcon.Location = new System.Drawing.Point(129, 55);
            this.imgPlaylistIcon.Name = "imgPlaylistIcon";
            this.imgPlaylistIcon.Opacity = 0.75D;
            this.imgPlaylistIcon.Size = new System.Drawing.Size(20, 20);
            this.imgPlaylistIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.imgPlaylistIcon.SkinName = "ImgPlaylistIcon";
            this.imgPlaylistIcon.TabIndex = 41;
            // 
            // btnEditTitle
            // 
            this.btnEditTitle.BackgroundSkin = "BtnEditTitle";
            this.btnEditTitle.Location = new System.Drawing.Point(328, 9);
            this.btnEditTitle.Name = "btnEditTitle";
            this.btnEditTitle.Size = new System.Drawing.Size(20, 20);
            this.btnEditTitle.TabIndex = 42;
            this.btnEditTitle.ToolTip = "Rename";
            this.btnEditTitle.Click += new System.EventHandler(this.btnEditTitle_Click);
            // 
            // btnOpenFolder
            // 
            this.btnOpenFolder.BackgroundSkin = "BtnOpenFolder";
            this.btnOpenFolder.Location = new System.Drawing.Point(354, 9);
            this.btnOpenFolder.Name = "btnOpenFolder";
            this.btnOpenFolder.Size = new System.Drawing.Size(20, 20);
            this.btnOpenFolder.TabIndex = 43;
            this.btnOpenFolder.ToolTip = "Open File Location";
            this.btnOpenFolder.Click += new System.EventHandler(this.btnOpenFolder_Click);
            // 
            // lblSubtitle
            // 
            this.lblSubtitle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right)));
            this.lblSubtitle.BackgroundSkin = "ResolutionBG(Light)";
            this.lblSubtitle.Font = new System.Drawing.Font("Tahoma", 9F);
            this.lblSubtitle.ForeColor = System.Drawing.Color.White;
            this.lblSubtitle.Location = new System.Drawing.Point(635, 10);
            this.lblSubtitle.Name = "lblSubtitle";
            this.lblSubtitle.Size = new System.Drawing.Size(32, 17);
            this.lblSubtitle.TabIndex = 45;
            this.lblSubtitle.UseSysBackground = false;
            this.lblSubtitle.Visible = false;
            this.lblSubtitle.ForeColorChanged += new System.EventHandler(this.lblSubtitle_ForeColorChanged);
            // 
            // lblSelectResolution
            // 
            this.lblSelectResolution.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right)));
            this.lblSelectResolution.BackgroundSkin = "ResolutionBG(Light)";
            this.lblSelectResolution.Font = new System.Drawing.Font("Tahoma", 9F);
            this.lblSelectResolution.ForeColor = System.Drawing.Color.White;
            this.lblSelectResolution.Location = new System.Drawing.Point(673, 10);
            this.lblSelectResolution.Name = "lblSelectResolution";
            this.lblSelectResolution.Size = new System.Drawing.Size(45, 17);
            this.lblSelectResolution.TabIndex = 44;
            this.lblSelectResolution.UseSysBackground = false;
            this.lblSelectResolution.Visible = false;
            this.lblSelectResolution.ForeColorChanged += new System.EventHandler(this.lblSelectResolution_ForeColorChanged);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.BackgroundSkin = "btnConvert";
            this.btnCancel.Location = new System.Drawing.Point(728, 38);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(140, 42);
            this.btnCancel.TabIndex = 29;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // pnlPlayMedia
            // 
            this.pnlPlayMedia.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pnlPlayMedia.BackColor = System.Drawing.Color.Transparent;
            this.pnlPlayMedia.BackgroundSkin = "imgThumbCov";
            this.pnlPlayMedia.GControls.Add(this.btnPlay);
            this.pnlPlayMedia.Location = new System.Drawing.Point(30, 38);
            this.pnlPlayMedia.Name = "pnlPlayMedia";
            this.pnlPlayMedia.Opacity = 0.5D;
            this.pnlPlayMedia.Size = new System.Drawing.Size(126, 70);
            this.pnlPlayMedia.TabIndex = 30;
            this.pnlPlayMedia.Visible = false;
            // 
            // btnPlay
            // 
            this.btnPlay.BackgroundSkin = "";
            this.btnPlay.GlyphSkin = "btnPlay";
            this.btnPlay.Location = new System.Drawing.Point(25, 3);
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.Size = new System.Drawing.Size(76, 64);
            this.btnPlay.TabIndex = 2;
            this.btnPlay.UseSysBackground = false;
            this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
            // 
            // imgItemLine
            // 
            this.imgItemLine.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.imgItemLine.DockWithMargin = true;
            this.imgItemLine.Location = new System.Drawing.Point(0, 113);
            this.imgItemLine.Margin = new System.Windows.Forms.Padding(0);
            this.imgItemLine.Name = "imgItemLine";
            this.imgItemLine.Size = new System.Drawing.Size(900, 1);
            this.imgItemLine.SkinName = "ImgLine";
            this.imgItemLine.TabIndex = 38;
            // 
            // DownloadedItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackgroundSkin = "ListItemBk";
            this.GControls.Add(this.btnRemove);
            this.GControls.Add(this.lblGroupName);
            this.GControls.Add(this.btnPlaylist);
            this.GControls.Add(this.pnlItem);
            this.GControls.Add(this.btnCancel);
            this.GControls.Add(this.pnlPlayMedia);
            this.GControls.Add(this.imgItemLine);
            this.Name = "DownloadedItem";
            this.Size = new System.Drawing.Size(900, 116);
            this.Click += new System.EventHandler(this.DownloadedItem_Click);
            this.DoubleClick += new System.EventHandler(this.DownloadedItem_DoubleClick);
            this.Resize += new System.EventHandler(this.DownloadedItem_Resize);
            this.pnlItem.ResumeLayout(false);
            this.pnlItem.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgThumb)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.workPages)).EndInit();
            this.workPages.ResumeLayout(false);
            this.normalPage.ResumeLayout(false);
            this.normalPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgDuration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgFormat)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgResolution)).EndInit();
            this.processPage.ResumeLayout(false);
            this.processPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgTitleLine)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgSite)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgPlaylistIcon)).EndInit();
            this.pnlPlayMedia.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imgItemLine)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();


        }

        #endregion 

        public DownloadedItem()
        {
            InitializeComponent();

            // With no initial or error image, a missing icon shows nothing until UpdateSiteIcon or
            // ResetSiteIcon sets one.
            imgSite.InitialImage = null;
            imgSite.ErrorImage = null;

            lblSubtitle.Text = "CC";
            lblTaskState.Visible = false;

            // Hooked here instead of in the designer; SetEditing unhooks and rehooks it whenever
            // it changes the box's visibility.
            editBox.LostFocus += new EventHandler(editBox_LostFocus);

            // Must run after InitializeComponent, because it reads the controls that call creates.
            playlistView = PlaylistView.FromControls(GControls);
        }

        /// <summary>
        /// The base applies the theme colours, then both badges and the playlist header labels are
        /// forced back to white.
        /// </summary>
        protected override void SetForeColor(IGControlContainer container)
        {
            base.SetForeColor(container);

            lblSelectResolution.ForeColor = lblSubtitle.ForeColor = playlistView.lblGroupName.ForeColor = playlistView.lblItemCount.ForeColor = Color.White;
        }

        #region Virtual Methods
        protected override void OnLanguageChanged(EventArgs args)
        {
            base.OnLanguageChanged(args);

            // Translated texts change the widths, so the controls are re-laid out right to left:
            // the button sits 12px from the right edge, the resolution badge 6px left of it, and
            // the subtitle badge 6px left of that. This order matters because each control aligns
            // to the one placed before it.
            btnCancel.AlignWith(HorizontalAlignment.Right, 12);
            lblSelectResolution.AlignWidth(btnCancel, 6);
            lblSubtitle.AlignWidth(lblSelectResolution, 6);
        }

        public override void Update()
        {
            // Skips any refresh while the application is shutting down.
            if (AppStatus.IsClosing())
                return;

            base.Update();

            UpdateView();
        }

        /// <summary>
        /// Refreshes the title row: the title text, the site icon and its placement, and the
        /// subtitle and resolution badges.
        /// </summary>
        private void UpdateAdapter()
        {
            lblTitle.Text = task.Title;

            // The icon is updated and aligned before the title is moved 5 scaled pixels to its
            // right.
            imgSite.AlignWith(lblTitle);

            UpdateSiteIcon();

            lblTitle.AlignLeft(imgSite, UIHelper.InitSize(5));

            UpdateSubtitles();

            // The regex captures the digits after a '*' and whitespace; for example "1280 * 720"
            // gives 720, which is passed to SetSelectResolution.
            if (task.PageUrl.IsValid() && !string.IsNullOrEmpty(taskItem.GetMediaInfo().Requirement))
            {
                Regex r = new Regex(@"\*\s(\d+)");
                Match m = r.Match(taskItem.GetMediaInfo().Requirement);
                if (m.Success)
                {
                    string resolution = m.Groups[1].Value;

                    SetSelectResolution(int.Parse(resolution));

                    // The badge is hidden again here, even when SetSelectResolution made it
                    // visible; only its text remains set.
                    lblSelectResolution.Visible = false;
                }
            }

            // This overrides the UpdateSubtitles result. The badge shows only when hard subs are
            // enabled, the task is not a thumbnail, and an .srt file with the media file's name
            // exists beside it.
            lblSubtitle.Visible = taskItem.GetMediaInfo().EnableHardSubs && !task.IsThumbnail && File.Exists(Path.ChangeExtension(taskItem.GetMediaInfo().FilePath, ".srt"));
        }

        /// <summary>
        /// Loads task.SiteIcon only when it differs from the current image location. The default
        /// skin is used when neither file exists, when the icon file is empty, or when loading
        /// throws.
        /// </summary>
        private void UpdateSiteIcon()
        {
            if (!File.Exists(imgSite.ImageLocation) && !File.Exists(task.SiteIcon))
            {
                ResetSiteIcon();
                return;
            }
            if (File.Exists(task.SiteIcon) && imgSite.ImageLocation != task.SiteIcon)
            {

                // The skin is cleared so that the loaded Image, rather than the default skin, is
                // what appears.
                imgSite.SkinName = string.Empty;

                try
                {
                    // The whole file is copied into memory and the image is built from a
                    // MemoryStream. GDI+ needs its source stream to stay open for the image's
                    // lifetime, so this lets the file handle close at the end of the using block.
                    using (FileStream fs = new FileStream(task.SiteIcon, FileMode.Open, FileAccess.Read))
                    {
                        int bufferSize = (int)fs.Length;

                        // A zero-length icon file falls back to the default icon.
                        if (fs.Length != 0)
                        {
                            byte[] datas = new byte[bufferSize];

                            fs.Read(datas, 0, bufferSize);
                            imgSite.Image = Image.FromStream(new MemoryStream(datas));

                            imgSite.Opacity = 1;
                        }
                        else
                        {
                            ResetSiteIcon();
                        }
                    }
                }
                catch
                {
                    ResetSiteIcon();
                }
            }
        }

        /// <summary>
        /// Starts from the info page and then switches per state. Running shows the progress page
        /// with the waiting text. Waitting and Converting show the progress page with the format
        /// arrow. Completed shows the completion label. Idle, Error, Verify and Running2 show media
        /// details on the info page. Any other state keeps the info page unchanged.
        /// </summary>
        private void UpdateMode()
        {
            workPages.ActivePage = normalPage;

            switch (taskItem.State)
            {
                case TaskItemState.Running:

                    workPages.ActivePage = processPage;

                    UpdateWaittingForConvert();

                    break;
                case TaskItemState.Completed:

                    UpdateCompleted(false);

                    break;
                case TaskItemState.Idle:
                case TaskItemState.Error:

                    lblTaskState.Visible = false;
                    UpdateMediaInfo();

                    break;
                case TaskItemState.Waitting:
                case TaskItemState.Converting:

                    workPages.ActivePage = processPage;
                    UpdateConvertingTime();
                    break;

                case TaskItemState.Verify:
                case TaskItemState.Running2:

                    UpdateMediaInfo();
                    break;
            }

            return;
        }

        private void UpdateWaittingForConvert()
        {
            // Renaming is hidden while the task is queued or running.
            lblProcessDesc.Text = ML.GetText("INF_WaittingForConvert", "Waiting to convert…");

            btnEditTitle.Visible = false;
        }
        private void UpdateConvertingTime()
        {
            // For example, a target extension ".avi" becomes "AVI", so an "MP4" source shows "MP4
            // --> AVI".
            string to = task.SrcTarget.Format.GetExtension().ToUpper().Replace(".", "");

            lblFormat2.Text = string.Format("{0} --> {1}", taskItem.GetMediaInfo().OutputExtension, to);
            btnEditTitle.Visible = false;
        }

        /// <summary>
        /// For example, height 720 when 720 is listed in Global.WidthScreens sets the text to "720"
        /// plus the suffix and shows the badge. An unlisted height clears the text and leaves the
        /// visibility unchanged.
        /// </summary>
        protected void SetSelectResolution(int height)
        {
            bool found = false;

            foreach (int i in Global.WidthScreens)
            {
                if (height == i)
                {
                    found = true;
                    break;
                }
            }

            if (found)
            {
                lblSelectResolution.Text = $"{height}{Global.sMpeg4DimSuffix}";
                lblSelectResolution.Visible = true;
            }
            else
            {
                lblSelectResolution.Text = string.Empty;
            }
        }

        private void UpdateView()
        {
            // UpdateMode may hide the rename button again for the waiting and converting states.
            btnEditTitle.Visible = !editingName;
            UpdateMode();

            lblTitle.Text = task.Title;
            // One button serves both actions: it reads Cancel while Converting is true and Convert
            // otherwise.
            btnCancel.Text = Converting ? ML.GetText("BTN_Cancel", "Cancel") : ML.GetText("BTN_Convert", "Convert");
        }

        private void UpdateThumbnail()
        {
            // The thumbnail is a .jpg with the same name next to the media file, so "clip.mp4"
            // gives "clip.jpg".
            string thumbnail = Path.ChangeExtension(task.FileName, ".jpg");

            if (File.Exists(thumbnail))
            {
                imgThumb.SkinName = string.Empty;
                imgThumb.Load(thumbnail);
            }
            else
            {
                imgThumb.ImageLocation = string.Empty;
                imgThumb.SkinName = "ImgThumbnail(Video)";
            }
        }

        private void UpdatePlaylist()
        {
            // Only the group's first item shows the header. This relies on the group holding at
            // least one item.
            bool header = group != null && group.Items[0] == this;

            btnPlaylist.Visible = playlistView.lblGroupName.Visible = playlistView.lblItemCount.Visible = header;
            imgPlaylistIcon.Visible = group != null;
            Visible = !isCoverd;

            if (header)
            {
                playlistView.lblGroupName.Text = ML.GetText("INF_Playlist", "Playlist") + ": " + group.Name;
                playlistView.lblItemCount.Text = $"({group.Items.Count})";
                playlistView.lblItemCount.AlignLeft(playlistView.lblGroupName, 6, true);
                // The button skin reflects the group's collapsed state; double-clicking toggles
                // that state.
                btnPlaylist.BackgroundSkin = group.Collapsed ? "BtnPlaylist(Expand)" : "BtnPlaylist(Collapse)";
            }
        }

        private void UpdateMediaInfo()
        {
            MediaInfo info = taskItem.GetMediaInfo();

            lblFormat.Text = info.OutputExtension;
            lblResolution.Text = $"{info.Height}{Global.sMpeg4DimSuffix}";
            // The resolution and its icon appear only when the height is known, that is, greater
            // than zero.
            lblResolution.Visible = imgResolution.Visible = info.Height > 0;
            lblDuration.Text = UIHelper.FormatTime(info.Duration, false);

            string[] units = { "B", "KB", "MB", "GB" };
            double size = info.Size;
            int unit = 0;
            // Divides by 1024 until the value drops below 1024 or the unit reaches GB. For
            // example, 74,658,611 bytes gives 72,908.8 KB and then 71.2 MB, while 5 TB shows as
            // 5120 GB.
            for (; size >= 1024 && unit < units.Length - 1; unit++)
                size /= 1024;
            // The invariant culture keeps a dot as the decimal separator, and "0.#" gives at most
            // one decimal place.
            lblSize.Text = string.Format(CultureInfo.InvariantCulture, "{0:0.#} {1}", size, units[unit]);
        }

        private void UpdateCompleted(bool reload)
        {
            // The only caller shown passes false, so the cached media info is displayed without
            // being re-read.
            if (reload)
                task.UpdateMediaInfo();

            lblTaskState.Text = ML.GetText("INF_TaskComplete", "Task Complete!");
            lblTaskState.Visible = true;
            UpdateMediaInfo();
        }

        private void UpdateSubtitles()
        {
            // Shows the subtitle badge whenever the file at SubtitlesPath exists.
            lblSubtitle.Visible = File.Exists(taskItem.GetMediaInfo().SubtitlesPath);
        }

        private void ResetSiteIcon()
        {
            imgSite.Image = null;
            imgSite.SkinName = "ImgDefaultSiteIcon";
        }

        private void ProcessTask(OperationType type)
        {
            switch (type)
            {
                case OperationType.Play:
                    if (CheckSourceFile())
                        OpenWithSystem(task.FileName);
                    break;
                case OperationType.Delete:
                    // Deleting leaves the group and unsubscribes from the task so later changes no
                    // longer reach this control, then removes the item from its owner.
                    Group = null;
                    taskItem.TaskItemChanged -= TaskItem_TaskItemChanged;
                    Owner?.GControls.Remove(this);
                    break;
                case OperationType.Edit:
                    EditTitle();
                    break;
                case OperationType.Build:
                    // The state is set to Running before the converter exists, so UpdateMode shows
                    // the progress page. Notify is subscribed before Start so the Started event is
                    // not missed.
                    taskItem.State = TaskItemState.Running;
                    converter = new MediaConverter((MediaTaskItem)taskItem);
                    converter.Notify += Converter_Notify;
                    converter.Start();
                    break;
                case OperationType.Cancel:
                    // Does nothing if this item never started a converter.
                    converter?.Cancel();
                    break;
            }
        }

        /// <summary>
        /// On Windows NT the shell opens the path with its associated program. Elsewhere the path
        /// is quoted and passed to xdg-open without using the shell.
        /// </summary>
        private static void OpenWithSystem(string path)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                Process.Start(path);
            else
                Process.Start(new ProcessStartInfo("xdg-open", $"\"{path}\"") { UseShellExecute = false });
        }
        #endregion

        #region Properties
        public override void Delete()
        {
            ProcessTask(OperationType.Delete);
        }

        MediaInfo IMediaInfoOwner.MediaInfo => taskItem.GetMediaInfo();

        /// <summary>
        /// 设置当前项要操作的字幕的路径
        /// </summary>
        /// <param name="value"></param>
        [Browsable(false)]
        public override void SetSubtitlePath(string value)
        {
            // Stores the path on the media info, then refreshes the badge from that path's
            // existence.
            taskItem.GetMediaInfo().SubtitlesPath = value;
            UpdateSubtitles();
        }

        GripItem IUpdatable.Group => group;

        /// <summary>
        /// Detaches the item from its old group before attaching it to the new one; null only
        /// detaches. Assigning the same group removes the item and adds it again.
        /// </summary>
        public GripItem Group { 
            set
            { 
                if (group != null)
                    group.RemoveChild(this);

                group = value;

                if (group != null)
                    group.AddChild(this);
            } 
        }

        bool IUpdatable.Coverd { set { isCoverd = value; } get { return isCoverd; }  }

        /// <summary>
        /// True while UpdateMode has the progress page active, which is in the Running, Waitting
        /// and Converting states.
        /// </summary>
        public bool Working => workPages.ActivePage == processPage;

        /// <summary>
        /// Requires a converter created by this item. Waitting is not counted, so the button reads
        /// Convert in that state.
        /// </summary>
        private bool Converting => converter != null && (taskItem.State == TaskItemState.Running || taskItem.State == TaskItemState.Running2 || taskItem.State == TaskItemState.Converting);

        BaseItem IUpdatable.BaseItem { get { return task; } }

        #endregion
        protected override void TaskItem_TaskItemChanged(object sender, EventArgs e)
        {
            // Entering Converting restarts the elapsed-time clock and plays the start sound for
            // media tasks.
            if (taskItem.State == TaskItemState.Converting)
            {
                beginConvertTime = Environment.TickCount;
                if (taskItem is MediaTaskItem mediaTask)
                {
                    Global.PlayStartSound(mediaTask.MediaInfo);
                } // end if
            } // end if
            
            // Update runs through SafeInvoke so control changes happen on the UI thread.
            SafeInvoke(new MethodInvoker(delegate { Update(); }));
        }


        #region Override methods
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            BackgroundSkin = "ListItemBk(2)";

            // Pressing one item ends title editing on every other DownloadedItem in the owner.
            // Setting Editing to false only hides their edit boxes; their typed text is not saved
            // here.
            foreach (GControl c in Owner.GControls)
            {
                if (c != this && c is DownloadedItem && (c as DownloadedItem).Editing)
                {
                    (c as DownloadedItem).Editing = false;
                }
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            // Hovering shows the remove button and the play overlay over the thumbnail. Leaving
            // hides them and restores the selected or normal background.
            btnRemove.Visible = true;

            pnlPlayMedia.Visible = true;

            BackgroundSkin = "ListItemBk(1)";
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            btnRemove.Visible = false;

            pnlPlayMedia.Visible = false;

            BackgroundSkin = Selected ? "ListItemBk(2)" : "ListItemBk";
        }

        protected override void OnSelectedChanged(GCustomListSelectItemEventArgs e)
        {
            base.OnSelectedChanged(e);

            BackgroundSkin = Selected ? "ListItemBk(2)" : "ListItemBk";

        }

        #endregion

        #region Event and Mouse methods

        private void btnPlay_Click(object sender, EventArgs e)
        {
            ProcessTask(OperationType.Play);
        }


        private void DownloadedItem_Click(object sender, EventArgs e)
        {
            // Clicking the item gives focus to the parent list unless the list already has it.
            IGControlContainer parent = this.Parent;

            if (parent != null)
            {
                if (!parent.Focused)
                {
                    parent.Focus();
                }
            }
        }

        private void DownloadedItem_DoubleClick(object sender, EventArgs e)
        {
            // Has no effect for items that are not in a group.
            if (group != null)
                group.Collapsed = !group.Collapsed;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // A single button starts a conversion or cancels the running one, depending on
            // Converting.
            ProcessTask(Converting ? OperationType.Cancel : OperationType.Build);
        }
        #endregion

        #region Edit Title Methods

        public bool Editing { get { return editingName; } set { SetEditing(value); } }

        /// <summary>
        /// Entering edit mode copies the title text and position into the edit box. LostFocus is
        /// unhooked while the box's visibility changes, so hiding a focused box does not trigger
        /// Save, which itself sets Editing to false.
        /// </summary>
        private void SetEditing(bool value)
        {
            editingName = value;

            if (value)
            {
                editBox.Text = lblTitle.Text;
                editBox.Location = lblTitle.Location;
            }

            lblTitle.Visible = btnEditTitle.Visible = btnOpenFolder.Visible = !value;

            editBox.LostFocus -= editBox_LostFocus;
            editBox.Visible = value;
            editBox.LostFocus += editBox_LostFocus;

            if (value)
                editBox.Focus();
        }

        private void editBox_Enter(object sender, EventArgs e)
        {
            // Frame selection in the owner list is turned off while the edit box has focus and
            // restored when it leaves.
            Owner.FrameSelection = false;
        }

        private void editBox_Leave(object sender, EventArgs e)
        {
            Owner.FrameSelection = true;
        }

        private void editBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape discards the edit; Enter commits it.
            if (e.KeyCode == Keys.Escape)
                Cancel();

            if (e.KeyCode == Keys.Enter)
                Save();
        }

        void editBox_TextChanged(object sender, EventArgs e)
        {
            // Re-aligns the box on every keystroke, with a 20px left alignment.
            editBox.AlignWith(HorizontalAlignment.Left, 20);
        }

        private void Save()
        {
            Editing = false;

            // Empty or unchanged text only restores the box text. Otherwise, invalid file-name
            // characters become spaces and the original extension is kept.
            if (!string.IsNullOrEmpty(editBox.Text) && lblTitle.Text != editBox.Text)
            {
                string dir;

                string destfile;
                string filter = editBox.Text;
                int cnt;

                foreach (char invalidchar in Path.GetInvalidFileNameChars())
                    filter = filter.Replace(invalidchar, ' ');

                string srcFile = task.FileName;
                dir = Path.GetDirectoryName(srcFile);
                string oldExt = Path.GetExtension(srcFile);
                destfile = Path.Combine(dir, filter + oldExt);
                if (File.Exists(destfile))
                {
                    // The EndsWith check is needed because a three-letter pattern such as "*.mp4"
                    // also matches longer extensions that begin with those letters.
                    string[] files = Directory.GetFiles(dir, "*" + oldExt);

                    cnt = 0;
                    foreach (string file in files)
                    {
                        if (file.EndsWith(oldExt) && Path.GetFileNameWithoutExtension(file).ToLower().Contains(filter.ToLower()))
                        {
                            cnt++;
                        }
                    }

                    // The suffix counts the matching names. For example, renaming to "Clip" while
                    // Clip.mp4 and Clip(1).mp4 exist gives cnt 2, so the new path is Clip(2).mp4.
                    destfile = Path.Combine(dir, string.Format("{0}({1}){2}", filter, cnt, oldExt));
                }

                // If the numbered name is also taken, the file is not moved and the title is
                // unchanged.
                if (!File.Exists(destfile))
                {
                    try
                    {
                        File.Move(srcFile, destfile);
                        lblTitle.Text = Path.GetFileNameWithoutExtension(destfile);
                        // The label and the task's file name change only after File.Move succeeds;
                        // if the move throws, both keep their old values.
                        task.FileName = destfile;
                    }
                    catch
                    {

                    }

                }

                editBox.Text = lblTitle.Text;
            }
            else
            {
                editBox.Text = lblTitle.Text;
                return;
            }

            Editing = false;
        }

        private void Cancel()
        {
            // Leaves edit mode and throws away the typed text.
            Editing = false;

            editBox.Text = lblTitle.Text;
        }

        #endregion

        private void Converter_Notify(MediaConverter converter, ConvertEvent convertEvent, int position, int total, ConvertProgressInfo info)
        {
            // Posted with SafeBeginInvoke, so the converter continues without waiting for the UI.
            SafeBeginInvoke(new MethodInvoker(delegate
            {
                switch (convertEvent)
                {
                    case ConvertEvent.Progress:
                        if (taskItem.State != TaskItemState.Converting)
                            return;

                        // Elapsed time is capped at 24 hours.
                        long s = Environment.TickCount - beginConvertTime;

                        if (s > 24 * 60 * 60 * 1000)
                            s = 24 * 60 * 60 * 1000;

                        // A position at or past the total is replaced by 80% of the total, which
                        // keeps the estimate positive; the bar then also shows 80%.
                        if (position >= total)
                            position = (int)(total * 0.8);

                        if (position <= 0)
                            return;

                        // Remaining time is elapsed × total / position − elapsed, in seconds. For
                        // example, 30,000 ms at 25 of 100 gives 30,000 × 4 − 30,000 = 90,000 ms,
                        // which is 90 s. A zero result is not displayed.
                        long value = (long)(s * (total * 1d / position) - s) / 1000;
                        if (value <= 0)
                            return;

                        lblProcessDesc.Text = string.Format(ML.GetText("INF_Remaining", "Remaining") + ": {0}", UIHelper.FormatTime(value, false));
                        progress.Maximum = total;
                        progress.Value = position;
                        break;
                    case ConvertEvent.Started:
                        // Restarts the clock, moves the state to Running2 and re-reads the media
                        // info.
                        beginConvertTime = Environment.TickCount;
                        taskItem.State = TaskItemState.Running2;
                        task.UpdateMediaInfo();
                        break;
                    case ConvertEvent.Completed:
                        // Update then shows the info page with "Task Complete!".
                        taskItem.State = TaskItemState.Completed;
                        Update();
                        break;
                }
            }));
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            Delete();
        }
        

        private void DownloadedItem_Resize(object sender, EventArgs e)
        {
            // The title may use the item width less 560 scaled pixels, and the group name the
            // width less 300.
            lblTitle.MaximumSize = new Size(Width - UIHelper.InitSize(560), lblTitle.MaximumSize.Height);
            lblGroupName.MaximumSize = new Size(Width - UIHelper.InitSize(300), lblGroupName.MaximumSize.Height);

        }

        void IUpdatable.UpdateAll()
        {
            // Refreshes, in order, the thumbnail, the page for the current state, the playlist
            // header and the title row.
            UpdateThumbnail();
            UpdateMode();
            UpdatePlaylist();
            UpdateAdapter();
        }

        private void BuildItem_Click(object sender, EventArgs e)
        {
            ProcessTask(OperationType.Build);
        }


        private void FinishItem_Click(object sender, EventArgs e)
        {
            ProcessTask(OperationType.Finish);
        }

        private void CancelItem_Click(object sender, EventArgs e)
        {
            ProcessTask(OperationType.Cancel);
        }

        private void lblTitle_TextChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }
        private void lblTitle_SizeChanged(object sender, EventArgs e) => UpdateButtons();

        private void lblTitle_LocationChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        /// <summary>
        /// Runs whenever the title's text, size or location changes. It places the rename button
        /// 12px after the title and the folder button 6px after that, both aligned vertically with
        /// the title.
        /// </summary>
        private void UpdateButtons()
        {
            btnEditTitle.AlignWith(lblTitle);

            btnEditTitle.AlignLeft(lblTitle, 12, true);


            btnOpenFolder.AlignWith(lblTitle);

            btnOpenFolder.AlignLeft(btnEditTitle, 6, true);
        }

        private void btnEditTitle_Click(object sender, EventArgs e)
        {
            ProcessTask(OperationType.Edit);
        }

        private void btnOpenFolder_Click(object sender, EventArgs e) => OpenFolder();

        #region Public Methods

        /// <summary>
        /// Returns false and shows a message only when media info exists and its file is missing;
        /// null media info passes the check.
        /// </summary>
        public bool CheckSourceFile()
        {
            if (taskItem.GetMediaInfo() != null && !File.Exists(taskItem.GetMediaInfo().FilePath))
            {
                MsgBox.Show(ML.GetText("INF_FileNotExists", "Source file does not exist!"));
                return false;
            }
            return true;
        }

        public void EditTitle()
        {
            // Renaming is offered only while the source file exists.
            if (!CheckSourceFile())
                return;

            Editing = true;
        }

        public void OpenFolder()
        {
            OpenWithSystem(Path.GetDirectoryName(task.FileName));
        }

        public void OpenFileInfo()
        {
            if (!CheckSourceFile())
                return;

            // The dialog is modal and owned by the containing form, and the using block disposes
            // it once it closes. The task must be a DownloadTask for this cast to succeed.
            using (MediaInfoForm form = new MediaInfoForm((DownloadTask)task))
            {
                form.ShowDialog(FindForm());
            }
        }

        #endregion

        private void lblSubtitle_ForeColorChanged(object sender, EventArgs e)
        {
            // Forces the badge text back to white after any colour change. The handler is unhooked
            // while it sets the colour so it does not call itself.
            lblSubtitle.ForeColorChanged -= lblSubtitle_ForeColorChanged;
            lblSubtitle.ForeColor = Color.White;
            lblSubtitle.ForeColorChanged += lblSubtitle_ForeColorChanged;
        }

        private void lblSelectResolution_ForeColorChanged(object sender, EventArgs e)
        {
            lblSelectResolution.ForeColorChanged -= lblSelectResolution_ForeColorChanged;
            lblSelectResolution.ForeColor = Color.White;
            lblSelectResolution.ForeColorChanged += lblSelectResolution_ForeColorChanged;
        }

        void editBox_LostFocus(object sender, EventArgs e)
        {
            // Losing focus commits the edit, the same as pressing Enter.
            Save();
        }

    }
}
