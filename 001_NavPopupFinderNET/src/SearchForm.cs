/*
 * A single-row search window: a text box that suggests object names, plus one button per object
 * type. Key presses and button clicks change the type through ChangeSource, which outlines the
 * matching button and calls Finder.UpdateValues. Other keys, focus loss and closing report to the
 * owner through OnEvent: event 0 asks for dismissal, and event 1 asks for a search with the
 * current type and text. The selected type is kept in the static currentType, so every instance
 * shares it and it survives hiding. It cycles over 2–3, or over 2–5 in Extended mode.
 */
using NavPopupFinderNET.BusinessLayer;
using NavPopupFinderNET.ResourceLayer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NavPopupFinderNET
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SearchForm : Form
    {
        /// <summary>
        /// Type being searched: 2 Form, 3 Report, 4 Dataport, 5 Codeunit. This matches the order of
        /// buttons, so index currentType-2 finds its button.
        /// </summary>
        protected static int currentType = 2;

        /// <summary>
        /// eventId 0 is raised with type 0 and a null name to dismiss; eventId 1 carries the
        /// current type and the typed text.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public delegate void SearchEventHandler(int eventId, int type, string name);

        private System.Windows.Forms.TextBox txtFind;
        private System.Windows.Forms.Button btnReport;
        private System.Windows.Forms.Button btnForm;
        private System.Windows.Forms.Button btnCodeunit;
        private System.Windows.Forms.Button btnDataport;

        private System.ComponentModel.IContainer components = null;

        public event SearchEventHandler OnEvent;

        protected AutoCompleteStringCollection collection;

        /// <summary>
        /// Only the buttons in use, in type order 2–5: Form and Report, plus Dataport and Codeunit
        /// in Extended mode.
        /// </summary>
        protected IList<Button> buttons;

        private ToolTip tooltip;

        public SearchForm(string[] values)
        {
            // The controls must exist before the handlers below are attached and before SetSource
            // touches txtFind.
            Init();
            
            // KeyPreview lets SearchForm_KeyDown see keys typed into the text box before the text
            // box handles them.
            KeyPreview = true;
            this.KeyDown += new KeyEventHandler(SearchForm_KeyDown);
            FormClosing += new FormClosingEventHandler(SearchForm_FormClosing);

            txtFind.LostFocus += new EventHandler(txtFind_LostFocus);

            buttons = new List<Button>();
            buttons.Add(btnForm);
            buttons.Add(btnReport);
            // Keep the add order Form, Report, Dataport, Codeunit, because ChangeSource indexes
            // this list by type minus 2.
            if (ResourceController.Extended)
            {
                buttons.Add(btnDataport);
                buttons.Add(btnCodeunit);
            }
            SetSource(values);

            // Tooltip counts are read once here, so they reflect Finder.finderObjects as it was
            // when the form was built.
            tooltip = new ToolTip();
            tooltip.SetToolTip(btnForm, BusinessController.GetTooltip(2));
            tooltip.SetToolTip(btnReport, BusinessController.GetTooltip(3));
            tooltip.SetToolTip(btnDataport, BusinessController.GetTooltip(4));
            tooltip.SetToolTip(btnCodeunit, BusinessController.GetTooltip(5));
        }

        /// <summary>
        /// Lays out the controls by hand. In Extended mode the text box narrows from 535 to 495
        /// pixels so that four 20-pixel buttons fit at 495, 515, 535 and 555. Otherwise Form and
        /// Report sit at 535 and 555 inside the 578-pixel client area.
        /// </summary>
        protected void Init()
        {
            txtFind = new System.Windows.Forms.TextBox();
            btnForm = new System.Windows.Forms.Button();
            btnReport = new System.Windows.Forms.Button();
            btnCodeunit = new System.Windows.Forms.Button();
            btnDataport = new System.Windows.Forms.Button();

            // 
            // btnForm
            // 
            this.btnForm.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            // Unlike the other buttons, btnForm keeps the default one-pixel flat border, so it
            // starts outlined as the selected type.
            this.btnForm.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnForm.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnForm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnForm.Image = global::NavPopupFinderNET.Properties.Resources.form;
            this.btnForm.Location = new System.Drawing.Point(ResourceController.Extended ? 495 : 535, 2);
            this.btnForm.Margin = new System.Windows.Forms.Padding(0);
            this.btnForm.Name = "btnForm";
            this.btnForm.Size = new System.Drawing.Size(20, 18);
            this.btnForm.TabIndex = 2;
            this.btnForm.UseVisualStyleBackColor = true;
            this.btnForm.Click += new System.EventHandler(this.btn_Click);

            // 
            // btnReport
            // 
            this.btnReport.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnReport.FlatAppearance.BorderSize = 0;
            this.btnReport.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnReport.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnReport.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnReport.Image = global::NavPopupFinderNET.Properties.Resources.report;
            this.btnReport.Location = new System.Drawing.Point(ResourceController.Extended ? 515 : 555, 2);
            this.btnReport.Margin = new System.Windows.Forms.Padding(0);
            this.btnReport.Name = "btnReport";
            this.btnReport.Size = new System.Drawing.Size(20, 18);
            this.btnReport.TabIndex = 1;
            this.btnReport.UseVisualStyleBackColor = true;
            this.btnReport.Click += new System.EventHandler(this.btn_Click);

            // 
            // btnCodeunit
            // 
            if (ResourceController.Extended)
            {
                // The dataport and codeunit buttons are always created, but only Extended mode
                // styles them, places them and wires them to btn_Click.
                this.btnCodeunit.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
                this.btnCodeunit.FlatAppearance.BorderSize = 0;
                this.btnCodeunit.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
                this.btnCodeunit.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
                this.btnCodeunit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
                this.btnCodeunit.Image = global::NavPopupFinderNET.Properties.Resources.codeunit;
                this.btnCodeunit.Location = new System.Drawing.Point(555, 2);
                this.btnCodeunit.Margin = new System.Windows.Forms.Padding(0);
                this.btnCodeunit.Name = "btnCodeunit";
                this.btnCodeunit.Size = new System.Drawing.Size(20, 18);
                this.btnCodeunit.TabIndex = 3;
                this.btnCodeunit.UseVisualStyleBackColor = true;
                this.btnCodeunit.Click += new System.EventHandler(this.btn_Click);

                // 
                // btnDataport
                // 
                this.btnDataport.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
                this.btnDataport.FlatAppearance.BorderSize = 0;
                this.btnDataport.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
                this.btnDataport.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
                this.btnDataport.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
                this.btnDataport.Image = global::NavPopupFinderNET.Properties.Resources.dataport;
                this.btnDataport.Location = new System.Drawing.Point(535, 2);
                this.btnDataport.Margin = new System.Windows.Forms.Padding(0);
                this.btnDataport.Name = "btnDataport";
                this.btnDataport.Size = new System.Drawing.Size(20, 18);
                this.btnDataport.TabIndex = 4;
                this.btnDataport.UseVisualStyleBackColor = true;
                this.btnDataport.Click += new System.EventHandler(this.btn_Click);

            }

            // 
            // txtFind
            // 
            this.txtFind.BackColor = System.Drawing.Color.White;
            this.txtFind.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtFind.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtFind.Location = new System.Drawing.Point(0, 0);
            this.txtFind.Margin = new System.Windows.Forms.Padding(0);
            this.txtFind.Name = "txtFind";
            this.txtFind.Size = new System.Drawing.Size(ResourceController.Extended ? 495 : 535, 22);
            this.txtFind.TabIndex = 0;
            // 
            // SearchForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(578, 22);
            // Only buttons that were configured are added, so a non-extended form shows just Form
            // and Report.
            if (ResourceController.Extended)
            {
                this.Controls.Add(this.btnDataport);
                this.Controls.Add(this.btnCodeunit);
            }
            this.Controls.Add(this.btnForm);
            this.Controls.Add(this.btnReport);
            this.Controls.Add(this.txtFind);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "SearchForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Search Microsoft Dynamics NAV";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Replaces the whole suggestion list with values. SuggestAppend both lists matching names
        /// and completes the typed text inline.
        /// </summary>
        public void SetSource(string[] values) {
            collection = new AutoCompleteStringCollection();
            collection.AddRange(values);
            txtFind.AutoCompleteSource = AutoCompleteSource.CustomSource;
            txtFind.AutoCompleteCustomSource = collection;
            txtFind.AutoCompleteMode = AutoCompleteMode.SuggestAppend;

            txtFind.KeyDown += new KeyEventHandler(txtFind_KeyDown);
        }

        protected void txtFind_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Moves the type by step and wraps around. Not extended, 3 with step 1 gives 4, which
        /// wraps to 2; 2 with step -1 gives 1, which wraps to 3 (5 in Extended mode). Only one
        /// correction is applied, which is enough for steps of ±1.
        /// </summary>
        public void Swap(int step)
        {
            currentType += step;
            if (currentType < 2)
                currentType = ResourceController.Extended ? 5 : 3;
            if (currentType > (ResourceController.Extended ? 5 : 3))
                currentType = 2;
            ChangeSource(currentType);
        }

        protected void txtFind_LostFocus(object sender, EventArgs e)
        {
            // Asks for dismissal only when neither the form, any button in use, nor the text box
            // has focus, so clicking a type button does not hide the window.
            if(!this.Focused && !HasFocus(buttons) && !txtFind.Focused)
                OnEvent.Invoke(0, 0, null);
        }

        /// <summary>
        /// True if any listed button holds focus; an empty list gives false.
        /// </summary>
        protected bool HasFocus(IList<Button> buttons) { 
            foreach(Button b in buttons)
                if (b.Focused) return true;
            return false;
        }

        protected void SearchForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A user's close never really closes the form; event 0 lets the owner hide it, and the
            // instance is reused. Any other reason, such as shutdown, lets it close.
            OnEvent.Invoke(0, 0, null);
            e.Cancel = e.CloseReason == CloseReason.UserClosing;
        }

        /// <summary>
        /// Same result as pressing Return, for callers outside the form.
        /// </summary>
        public void PressEnter()
        {
            OnEvent.Invoke(1, currentType, txtFind.Text);
        }

        private void SearchForm_KeyDown(object sender, KeyEventArgs e)
        {          
            // These checks are separate ifs, not else-ifs, so each one is tested for every key
            // press.
            if (e.KeyCode == Keys.Escape) OnEvent.Invoke(0, 0, null);
            if (e.KeyCode == Keys.Return) OnEvent.Invoke(1, currentType, txtFind.Text);
            // Alt+1..4 and Alt+F, R, D, C select a type directly; the dataport and codeunit
            // shortcuts work only in Extended mode.
            if ((e.KeyCode == Keys.D1 || e.KeyCode == Keys.NumPad1) && e.Alt) ChangeSource(2);
            if ((e.KeyCode == Keys.D2 || e.KeyCode == Keys.NumPad2) && e.Alt) ChangeSource(3);
            if ((e.KeyCode == Keys.D3 || e.KeyCode == Keys.NumPad3) && e.Alt && ResourceController.Extended) ChangeSource(4);
            if ((e.KeyCode == Keys.D4 || e.KeyCode == Keys.NumPad4) && e.Alt && ResourceController.Extended) ChangeSource(5);           
            if (e.KeyCode == Keys.F && e.Alt) ChangeSource(2);
            if (e.KeyCode == Keys.R && e.Alt) ChangeSource(3);
            if (e.KeyCode == Keys.D && e.Alt && ResourceController.Extended) ChangeSource(4);
            if (e.KeyCode == Keys.C && e.Alt && ResourceController.Extended) ChangeSource(5);
            // F9 steps forward and Shift+F9 steps back, wrapping as Swap does: in Extended mode,
            // F9 on type 5 goes to 2.
            if (e.KeyCode == Keys.F9)
            { //Shortcut for each tab
                if (e.Shift)
                    currentType--;
                else
                    currentType++;

                if (currentType > (ResourceController.Extended ? 5 : 3))
                    currentType = 2;
                else if (currentType < 2)
                    currentType = ResourceController.Extended ? 5 : 3;

                ChangeSource(currentType);
            }
        }

        /// <summary>
        /// Reading Handle creates the text box's native window if it does not exist yet.
        /// </summary>
        public IntPtr GetTextboxHandle() { 
            return txtFind.Handle;
        }
        
        /// <summary>
        /// Buttons are told apart by Name. btnDataport and btnCodeunit get their names only in
        /// Extended mode.
        /// </summary>
        private void btn_Click(object sender, EventArgs e) {            
            if ((sender as Button).Name.Equals(btnForm.Name)) ChangeSource(2);
            else if ((sender as Button).Name.Equals(btnReport.Name)) ChangeSource(3);
            else if ((sender as Button).Name.Equals(btnDataport.Name)) ChangeSource(4);
            else if ((sender as Button).Name.Equals(btnCodeunit.Name)) ChangeSource(5);
        }

        /// <summary>
        /// Clears every border, then outlines buttons[type-2]: type 3 outlines btnReport at index
        /// 1. The type must be one whose button is in the list; 4 on a non-extended form is past
        /// the end.
        /// </summary>
        public void ChangeSource(int type)
        {
            currentType = type;

            foreach (Button b in buttons)
                b.FlatAppearance.BorderSize = 0;

            buttons[currentType-2].FlatAppearance.BorderSize = 1;

            // Finder.UpdateValues gets the new type before focus returns to the text box.
            Finder.UpdateValues(currentType);
            txtFind.Focus();

            try
            {
                // Typing a space and then a backspace leaves the text unchanged but counts as real
                // input to the focused text box, so autocomplete reacts after the type change. Any
                // exception from SendWait is ignored.
                System.Windows.Forms.SendKeys.SendWait(" ");
                System.Windows.Forms.SendKeys.SendWait("{BS}");
            }
            catch { }
        }

        /// <summary>
        /// Replaces the text without touching currentType or the suggestion list.
        /// </summary>
        public void SetText(string value) {
            txtFind.Text = value;
        }

        protected override void Dispose(bool disposing) {
            // components is never assigned in this class, so only the base disposal does any work.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
