namespace TM3SharedData
{
    partial class ChooseExportDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            DevExpress.XtraEditors.TileItemElement tileItemElement1 = new DevExpress.XtraEditors.TileItemElement();
            DevExpress.XtraEditors.TileItemElement tileItemElement2 = new DevExpress.XtraEditors.TileItemElement();
            DevExpress.XtraEditors.TileItemElement tileItemElement3 = new DevExpress.XtraEditors.TileItemElement();
            DevExpress.XtraEditors.TileItemElement tileItemElement4 = new DevExpress.XtraEditors.TileItemElement();
            DevExpress.XtraEditors.TileItemElement tileItemElement5 = new DevExpress.XtraEditors.TileItemElement();
            DevExpress.XtraEditors.TileItemElement tileItemElement6 = new DevExpress.XtraEditors.TileItemElement();
            DevExpress.XtraEditors.TileItemElement tileItemElement7 = new DevExpress.XtraEditors.TileItemElement();
            DevExpress.XtraEditors.TileItemElement tileItemElement8 = new DevExpress.XtraEditors.TileItemElement();
            this.tileControl1 = new DevExpress.XtraEditors.TileControl();
            this.tileGroup2 = new DevExpress.XtraEditors.TileGroup();
            this.tileCSV = new DevExpress.XtraEditors.TileItem();
            this.tileHTML = new DevExpress.XtraEditors.TileItem();
            this.tileRTF = new DevExpress.XtraEditors.TileItem();
            this.tileTEXT = new DevExpress.XtraEditors.TileItem();
            this.tileMHT = new DevExpress.XtraEditors.TileItem();
            this.tilePDF = new DevExpress.XtraEditors.TileItem();
            this.tileXLS = new DevExpress.XtraEditors.TileItem();
            this.tileXLSX = new DevExpress.XtraEditors.TileItem();
            this.SuspendLayout();
            // 
            // tileControl1
            // 
            this.tileControl1.AllowDrag = false;
            this.tileControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tileControl1.Groups.Add(this.tileGroup2);
            this.tileControl1.Location = new System.Drawing.Point(0, 0);
            this.tileControl1.MaxId = 8;
            this.tileControl1.Name = "tileControl1";
            this.tileControl1.Size = new System.Drawing.Size(606, 340);
            this.tileControl1.TabIndex = 0;
            this.tileControl1.Text = "tileControl1";
            // 
            // tileGroup2
            // 
            this.tileGroup2.Items.Add(this.tileCSV);
            this.tileGroup2.Items.Add(this.tileHTML);
            this.tileGroup2.Items.Add(this.tileRTF);
            this.tileGroup2.Items.Add(this.tileTEXT);
            this.tileGroup2.Items.Add(this.tileMHT);
            this.tileGroup2.Items.Add(this.tilePDF);
            this.tileGroup2.Items.Add(this.tileXLS);
            this.tileGroup2.Items.Add(this.tileXLSX);
            this.tileGroup2.Name = "tileGroup2";
            this.tileGroup2.Text = null;
            // 
            // tileCSV
            // 
            this.tileCSV.AppearanceItem.Normal.BackColor = System.Drawing.Color.FromArgb(25, 71, 138);
            this.tileCSV.AppearanceItem.Normal.BorderColor = System.Drawing.Color.FromArgb(25, 71, 138);
            this.tileCSV.AppearanceItem.Normal.Options.UseBackColor = true;
            this.tileCSV.AppearanceItem.Normal.Options.UseBorderColor = true;
            tileItemElement1.Image = global::TM3SharedData.Properties.Resources.ExportCsvLarge;
            tileItemElement1.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            tileItemElement1.Text = "CSV";
            tileItemElement1.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.BottomLeft;
            this.tileCSV.Elements.Add(tileItemElement1);
            this.tileCSV.Id = 0;
            this.tileCSV.Name = "tileCSV";
            this.tileCSV.ItemClick += new DevExpress.XtraEditors.TileItemClickEventHandler(this.tileCSV_ItemClick);
            // 
            // tileHTML
            // 
            this.tileHTML.AppearanceItem.Normal.BackColor = System.Drawing.Color.FromArgb(25, 71, 138);
            this.tileHTML.AppearanceItem.Normal.BorderColor = System.Drawing.Color.FromArgb(25, 71, 138);
            this.tileHTML.AppearanceItem.Normal.Options.UseBackColor = true;
            this.tileHTML.AppearanceItem.Normal.Options.UseBorderColor = true;
            tileItemElement2.Image = global::TM3SharedData.Properties.Resources.ExportHtmLarge;
            tileItemElement2.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            tileItemElement2.Text = "HTML";
            tileItemElement2.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.BottomLeft;
            this.tileHTML.Elements.Add(tileItemElement2);
            this.tileHTML.Id = 1;
            this.tileHTML.Name = "tileHTML";
            this.tileHTML.ItemClick += new DevExpress.XtraEditors.TileItemClickEventHandler(this.tileHTML_ItemClick);
            // 
            // tileRTF
            // 
            this.tileRTF.AppearanceItem.Normal.BackColor = System.Drawing.Color.FromArgb(25, 71, 138);
            this.tileRTF.AppearanceItem.Normal.BorderColor = System.Drawing.Color.FromArgb(25, 71, 138);
            this.tileRTF.AppearanceItem.Normal.Options.UseBackColor = true;
            this.tileRTF.AppearanceItem.Normal.Options.UseBorderColor = true;
            tileItemElement3.Image = global::TM3SharedData.Properties.Resources.ExportRtfLarge;
            tileItemElement3.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            tileItemElement3.Text = "RTF";
            tileItemElement3.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.BottomLeft;
            this.tileRTF.Elements.Add(tileItemElement3);
            this.tileRTF.Id = 2;
            this.tileRTF.Name = "tileRTF";
            this.tileRTF.ItemClick += new DevExpress.XtraEditors.TileItemClickEventHandler(this.tileRTF_ItemClick);
            // 
            // tileTEXT
            // 
            this.tileTEXT.AppearanceItem.Normal.BackColor = System.Drawing.Color.FromArgb(25, 71, 138);
            this.tileTEXT.AppearanceItem.Normal.BorderColor = System.Drawing.Color.FromArgb(25, 71, 138);
            this.tileTEXT.AppearanceItem.Normal.Options.UseBackColor = true;
            this.tileTEXT.AppearanceItem.Normal.Options.UseBorderColor = true;
            tileItemElement4.Image = global::TM3SharedData.Properties.Resources.ExportTxtLarge;
            tileItemElement4.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            tileItemElement4.Text = "TXT";
            tileItemElement4.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.BottomLeft;
            this.tileTEXT.Elements.Add(tileItemElement4);
            this.tileTEXT.Id = 3;
            this.tileTEXT.Name = "tileTEXT";
            this.tileTEXT.ItemClick += new DevExpress.XtraEditors.TileItemClickEventHandler(this.tileTEXT_ItemClick);
            // 
            // tileMHT
            // 
            this.tileMHT.AppearanceItem.Normal.BackColor = System.Drawing.Color.FromArgb(25, 71, 138);
            this.tileMHT.AppearanceItem.Normal.BorderColor = System.Drawing.Color.FromArgb(25, 71, 138);
            this.tileMHT.AppearanceItem.Normal.Options.UseBackColor = true;
            this.tileMHT.AppearanceItem.Normal.Options.UseBorderColor = true;
            tileItemElement5.Image = global::TM3SharedData.Properties.Resources.ExportMhtLarge;
            tileItemElement5.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            tileItemElement5.Text = "MHT";
            tileItemElement5.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.BottomLeft;
            this.tileMHT.Elements.Add(tileItemElement5);
            this.tileMHT.Id = 4;
            this.tileMHT.Name = "tileMHT";
            this.tileMHT.ItemClick += new DevExpress.XtraEditors.TileItemClickEventHandler(this.tileMHT_ItemClick);
            // 
            // tilePDF
            // 
            this.tilePDF.AppearanceItem.Normal.BackColor = System.Drawing.Color.FromArgb(25, 71, 138);
            this.tilePDF.AppearanceItem.Normal.BorderColor = System.Drawing.Color.FromArgb(25, 71, 138);
            this.tilePDF.AppearanceItem.Normal.Options.UseBackColor = true;
            this.tilePDF.AppearanceItem.Normal.Options.UseBorderColor = true;
            tileItemElement6.Image = global::TM3SharedData.Properties.Resources.ExportPdfLarge;
            tileItemElement6.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            tileItemElement6.Text = "PDF";
            tileItemElement6.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.BottomLeft;
            this.tilePDF.Elements.Add(tileItemElement6);
            this.tilePDF.Id = 5;
            this.tilePDF.Name = "tilePDF";
            this.tilePDF.ItemClick += new DevExpress.XtraEditors.TileItemClickEventHandler(this.tilePDF_ItemClick);
            // 
            // tileXLS
            // 
            this.tileXLS.AppearanceItem.Normal.BackColor = System.Drawing.Color.FromArgb(25, 71, 138);
            this.tileXLS.AppearanceItem.Normal.BorderColor = System.Drawing.Color.FromArgb(25, 71, 138);
            this.tileXLS.AppearanceItem.Normal.Options.UseBackColor = true;
            this.tileXLS.AppearanceItem.Normal.Options.UseBorderColor = true;
            tileItemElement7.Image = global::TM3SharedData.Properties.Resources.ExportXlsLarge;
            tileItemElement7.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            tileItemElement7.Text = "XLS";
            tileItemElement7.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.BottomLeft;
            this.tileXLS.Elements.Add(tileItemElement7);
            this.tileXLS.Id = 6;
            this.tileXLS.Name = "tileXLS";
            this.tileXLS.ItemClick += new DevExpress.XtraEditors.TileItemClickEventHandler(this.tileXLS_ItemClick);
            // 
            // tileXLSX
            // 
            this.tileXLSX.AppearanceItem.Normal.BackColor = System.Drawing.Color.FromArgb(25, 71, 138);
            this.tileXLSX.AppearanceItem.Normal.BorderColor = System.Drawing.Color.FromArgb(25, 71, 138);
            this.tileXLSX.AppearanceItem.Normal.Options.UseBackColor = true;
            this.tileXLSX.AppearanceItem.Normal.Options.UseBorderColor = true;
            tileItemElement8.Image = global::TM3SharedData.Properties.Resources.ExportXlsxLarge;
            tileItemElement8.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            tileItemElement8.Text = "XLSX";
            tileItemElement8.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.BottomLeft;
            this.tileXLSX.Elements.Add(tileItemElement8);
            this.tileXLSX.Id = 7;
            this.tileXLSX.Name = "tileXLSX";
            this.tileXLSX.ItemClick += new DevExpress.XtraEditors.TileItemClickEventHandler(this.tileXLSX_ItemClick);
            // 
            // ChooseExportDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(606, 340);
            this.Controls.Add(this.tileControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ChooseExportDialog";
            this.Text = "Export As";
            this.ResumeLayout(false);

        }

        private DevExpress.XtraEditors.TileControl tileControl1;
        private DevExpress.XtraEditors.TileGroup tileGroup2;
        private DevExpress.XtraEditors.TileItem tileCSV;
        private DevExpress.XtraEditors.TileItem tileHTML;
        private DevExpress.XtraEditors.TileItem tileRTF;
        private DevExpress.XtraEditors.TileItem tileTEXT;
        private DevExpress.XtraEditors.TileItem tileMHT;
        private DevExpress.XtraEditors.TileItem tilePDF;
        private DevExpress.XtraEditors.TileItem tileXLS;
        private DevExpress.XtraEditors.TileItem tileXLSX;
    }
}
