/*
 * The constructor shows the row it is given. The arrow buttons then scan the sheet one row at a
 * time through IsRowPopulated and IsRowHidden, fetch the first match with GetExcelRowAsList and
 * rebind the grid. m_intExcelRow is the only position state, and ShowExcelRow updates it, so each
 * scan starts from the row now shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace secRMMExcelWorkbook
{
    /// <summary>
    /// Shows one row of the sheet as column name/value pairs, tinted with the row's colour. The
    /// arrows step to the previous or next row that is populated and not hidden by a filter.
    /// </summary>
    public class secRMMEventViewerForm : Form
    {
        private secRMMExcelSheet m_secRMMExcelSheet = null;
        /// <summary>
        /// This is the sheet row now displayed. Both arrow scans start next to it.
        /// </summary>
        private int m_intExcelRow = 0;
        private DataGridView dataGridView1;
        private Button buttonUp;
        private Button buttonDown;
        private IContainer components = null;

        /// <summary>
        /// The list is shown as the contents of intExcelRow_in; the constructor does not check that
        /// they belong together.
        /// </summary>
        public secRMMEventViewerForm(List<SecRMMProperty> ListSecRMMProperty_in, int intExcelRow_in, secRMMExcelSheet secRMMExcelSheet_in)
        {
            InitializeComponent();

            m_secRMMExcelSheet = secRMMExcelSheet_in;
            ShowExcelRow(ListSecRMMProperty_in, intExcelRow_in);
        }

        private void ShowExcelRow(List<SecRMMProperty> ListSecRMMProperty_in, int intExcelRow_in)
        {
            m_intExcelRow = intExcelRow_in;
            this.Text = "secRMM Event Viewer: row " + intExcelRow_in.ToString();
            // Binding the list makes the grid build its Name and Value columns from it.
            dataGridView1.DataSource = ListSecRMMProperty_in;
            // GetExcelRowColor's value is read as an OLE colour and tints every cell in the grid,
            // not just one row.
            dataGridView1.DefaultCellStyle.BackColor = ColorTranslator.FromOle((int)m_secRMMExcelSheet.GetExcelRowColor(intExcelRow_in));
        }

        /// <summary>
        /// If no row qualifies, the loop runs out and the same row stays shown.
        /// </summary>
        private void buttonUp_Click(object sender, EventArgs e)
        {
            // Rows up to the header row are the title and headers, never events.
            for (int intRow = m_intExcelRow - 1; intRow > Convert.ToInt32(secRMMExcelSheet.m_stringHeaderRow); intRow--)
            {
                // Unlike the downward scan, empty rows here are passed over rather than ending the
                // search.
                if (m_secRMMExcelSheet.IsRowPopulated(intRow) && !m_secRMMExcelSheet.IsRowHidden(intRow))
                {
                    ShowExcelRow(m_secRMMExcelSheet.GetExcelRowAsList(intRow, false), intRow);
                    break;
                }
            }
        }

        /// <summary>
        /// For example, showing row 10 with row 11 hidden and row 12 visible moves to 12; if row 11
        /// is empty instead, nothing changes.
        /// </summary>
        private void buttonDown_Click(object sender, EventArgs e)
        {
            // The data rows follow each other, so the first empty row ends the data.
            for (int intRow = m_intExcelRow + 1; m_secRMMExcelSheet.IsRowPopulated(intRow); intRow++)
            {
                if (!m_secRMMExcelSheet.IsRowHidden(intRow))
                {
                    ShowExcelRow(m_secRMMExcelSheet.GetExcelRowAsList(intRow, false), intRow);
                    break;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid is read-only and cannot add rows, so it only displays the bound list.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonUp = new Button();
            this.buttonDown = new Button();
            this.dataGridView1 = new DataGridView();
            ((ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonUp
            // 
            this.buttonUp.Image = global::secRMMExcelWorkbook.Properties.Resources.UpArrow;
            this.buttonUp.Location = new Point(12, 8);
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.Size = new Size(32, 32);
            this.buttonUp.TabIndex = 1;
            this.buttonUp.Click += new EventHandler(this.buttonUp_Click);
            // 
            // buttonDown
            // 
            this.buttonDown.Image = global::secRMMExcelWorkbook.Properties.Resources.DownArrow;
            this.buttonDown.Location = new Point(50, 8);
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.Size = new Size(32, 32);
            this.buttonDown.TabIndex = 2;
            this.buttonDown.Click += new EventHandler(this.buttonDown_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.BackgroundColor = Color.White;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new Point(0, 48);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.Size = new Size(495, 440);
            this.dataGridView1.TabIndex = 0;
            // 
            // secRMMEventViewerForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(495, 488);
            this.Controls.Add(this.buttonUp);
            this.Controls.Add(this.buttonDown);
            this.Controls.Add(this.dataGridView1);
            this.Name = "secRMMEventViewerForm";
            this.Text = "secRMM Event Viewer";
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
