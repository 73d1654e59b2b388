/*
 * Edits an INSPECTION_DATA record in a modal tabbed dialog: a support message, plus lists of
 * files, folders and registry keys. The constructor copies the record into a rich text box and
 * three list views. Every later edit changes only the controls until OK copies their contents
 * back. Files come from a file picker, folders from the shell folder browser in BROWSE_FOR_FOLDER,
 * and keys from typed text checked by InspectionWizard.prep_reg_path. Selecting a registry entry
 * copies it into the key box for viewing or re-entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace TalriVia
{
	internal class InspectionOptions : Form
	{
		private IContainer components;

		private TabControl tabControl1;

		private Button MyOKButton;

		private Button MyCancelButton;

		private TabPage MessageTab;

		private TabPage FilesTab;

		private TabPage FoldersTab;

		private TabPage RegistryTab;

		private Button PasteButton;

		private Label label2;

		private RichTextBox MessageTextBox;

		private Button RemoveFileButton;

		private Label label6;

		private Button AddFileButton;

		private ListView FileList;

		private ColumnHeader columnHeader1;

		private Button DirRemoveButton;

		private Button DirAddButton;

		private ListView DirList;

		private ColumnHeader columnHeader3;

		private Label label9;

		private TextBox KeyTextBox;

		private Button RegRemoveButton;

		private Button RegAddButton;

		private ListView RegList;

		private ColumnHeader columnHeader4;

		private Label label10;

		private Panel panel1;

		private Panel panel2;

		private Panel panel4;

		private Panel panel3;

		/// <summary>
		/// Record loaded by the constructor and written back only by MyOKButton_Click.
		/// </summary>
		private INSPECTION_DATA id;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Each tab has a label docked at the top, a button panel docked at the bottom, and a list
		/// that fills the rest. On the Registry tab, panel4 stacks RegList above KeyTextBox. Layout
		/// is suspended while controls are added, so docking is worked out once when layout
		/// resumes.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControl1 = new TabControl();
			this.MessageTab = new TabPage();
			this.MessageTextBox = new RichTextBox();
			this.PasteButton = new Button();
			this.label2 = new Label();
			this.FilesTab = new TabPage();
			this.FileList = new ListView();
			this.columnHeader1 = new ColumnHeader();
			this.panel1 = new Panel();
			this.RemoveFileButton = new Button();
			this.AddFileButton = new Button();
			this.label6 = new Label();
			this.FoldersTab = new TabPage();
			this.DirList = new ListView();
			this.columnHeader3 = new ColumnHeader();
			this.panel2 = new Panel();
			this.DirRemoveButton = new Button();
			this.DirAddButton = new Button();
			this.label9 = new Label();
			this.RegistryTab = new TabPage();
			this.panel4 = new Panel();
			this.RegList = new ListView();
			this.columnHeader4 = new ColumnHeader();
			this.KeyTextBox = new TextBox();
			this.panel3 = new Panel();
			this.RegRemoveButton = new Button();
			this.RegAddButton = new Button();
			this.label10 = new Label();
			this.MyOKButton = new Button();
			this.MyCancelButton = new Button();
			this.tabControl1.SuspendLayout();
			this.MessageTab.SuspendLayout();
			this.FilesTab.SuspendLayout();
			this.panel1.SuspendLayout();
			this.FoldersTab.SuspendLayout();
			this.panel2.SuspendLayout();
			this.RegistryTab.SuspendLayout();
			this.panel4.SuspendLayout();
			this.panel3.SuspendLayout();
			base.SuspendLayout();
			this.tabControl1.Controls.Add(this.MessageTab);
			this.tabControl1.Controls.Add(this.FilesTab);
			this.tabControl1.Controls.Add(this.FoldersTab);
			this.tabControl1.Controls.Add(this.RegistryTab);
			this.tabControl1.Location = new Point(12, 12);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new Size(638, 323);
			this.tabControl1.TabIndex = 12;
			this.MessageTab.Controls.Add(this.MessageTextBox);
			this.MessageTab.Controls.Add(this.PasteButton);
			this.MessageTab.Controls.Add(this.label2);
			this.MessageTab.Location = new Point(4, 26);
			this.MessageTab.Name = "MessageTab";
			this.MessageTab.Size = new Size(630, 293);
			this.MessageTab.TabIndex = 1;
			this.MessageTab.Text = "Message";
			this.MessageTab.UseVisualStyleBackColor = true;
			this.MessageTextBox.Dock = DockStyle.Fill;
			this.MessageTextBox.Location = new Point(0, 24);
			this.MessageTextBox.Name = "MessageTextBox";
			this.MessageTextBox.Size = new Size(630, 269);
			this.MessageTextBox.TabIndex = 2;
			this.MessageTextBox.Text = "";
			this.PasteButton.Font = new Font("Arial", 8f);
			this.PasteButton.Location = new Point(510, 0);
			this.PasteButton.Name = "PasteButton";
			this.PasteButton.Size = new Size(120, 24);
			this.PasteButton.TabIndex = 4;
			this.PasteButton.Text = "Paste Clipboard";
			this.PasteButton.Click += this.PasteButton_Click;
			this.label2.BorderStyle = BorderStyle.Fixed3D;
			this.label2.Dock = DockStyle.Top;
			this.label2.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.label2.Location = new Point(0, 0);
			this.label2.Name = "label2";
			this.label2.Size = new Size(630, 24);
			this.label2.TabIndex = 3;
			this.label2.Text = "Enter a message to our support department:";
			this.label2.TextAlign = ContentAlignment.MiddleLeft;
			this.FilesTab.Controls.Add(this.FileList);
			this.FilesTab.Controls.Add(this.panel1);
			this.FilesTab.Controls.Add(this.label6);
			this.FilesTab.Location = new Point(4, 26);
			this.FilesTab.Name = "FilesTab";
			this.FilesTab.Size = new Size(630, 293);
			this.FilesTab.TabIndex = 2;
			this.FilesTab.Text = "Files";
			this.FilesTab.UseVisualStyleBackColor = true;
			this.FileList.Columns.AddRange(new ColumnHeader[1] { this.columnHeader1 });
			this.FileList.Dock = DockStyle.Fill;
			this.FileList.HeaderStyle = ColumnHeaderStyle.None;
			this.FileList.HideSelection = false;
			this.FileList.Location = new Point(0, 24);
			this.FileList.Name = "FileList";
			this.FileList.Size = new Size(630, 229);
			this.FileList.TabIndex = 0;
			this.FileList.UseCompatibleStateImageBehavior = false;
			this.FileList.View = View.Details;
			this.columnHeader1.Width = 500;
			this.panel1.Controls.Add(this.RemoveFileButton);
			this.panel1.Controls.Add(this.AddFileButton);
			this.panel1.Dock = DockStyle.Bottom;
			this.panel1.Location = new Point(0, 253);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(630, 40);
			this.panel1.TabIndex = 4;
			this.RemoveFileButton.Location = new Point(106, 8);
			this.RemoveFileButton.Name = "RemoveFileButton";
			this.RemoveFileButton.Size = new Size(88, 23);
			this.RemoveFileButton.TabIndex = 2;
			this.RemoveFileButton.Text = "Remove";
			this.RemoveFileButton.UseCompatibleTextRendering = true;
			this.RemoveFileButton.Click += this.RemoveFileButton_Click;
			this.AddFileButton.Location = new Point(10, 8);
			this.AddFileButton.Name = "AddFileButton";
			this.AddFileButton.Size = new Size(88, 23);
			this.AddFileButton.TabIndex = 1;
			this.AddFileButton.Text = "Add...";
			this.AddFileButton.UseCompatibleTextRendering = true;
			this.AddFileButton.Click += this.AddFileButton_Click;
			this.label6.BorderStyle = BorderStyle.Fixed3D;
			this.label6.Dock = DockStyle.Top;
			this.label6.Location = new Point(0, 0);
			this.label6.Name = "label6";
			this.label6.Size = new Size(630, 24);
			this.label6.TabIndex = 3;
			this.label6.Text = "Add files to be uploaded:";
			this.label6.TextAlign = ContentAlignment.MiddleLeft;
			this.FoldersTab.Controls.Add(this.DirList);
			this.FoldersTab.Controls.Add(this.panel2);
			this.FoldersTab.Controls.Add(this.label9);
			this.FoldersTab.Location = new Point(4, 26);
			this.FoldersTab.Name = "FoldersTab";
			this.FoldersTab.Size = new Size(630, 293);
			this.FoldersTab.TabIndex = 3;
			this.FoldersTab.Text = "Folders";
			this.FoldersTab.UseVisualStyleBackColor = true;
			this.DirList.Columns.AddRange(new ColumnHeader[1] { this.columnHeader3 });
			this.DirList.Dock = DockStyle.Fill;
			this.DirList.HeaderStyle = ColumnHeaderStyle.None;
			this.DirList.HideSelection = false;
			this.DirList.Location = new Point(0, 24);
			this.DirList.Name = "DirList";
			this.DirList.Size = new Size(630, 229);
			this.DirList.TabIndex = 3;
			this.DirList.UseCompatibleStateImageBehavior = false;
			this.DirList.View = View.Details;
			this.columnHeader3.Width = 500;
			this.panel2.Controls.Add(this.DirRemoveButton);
			this.panel2.Controls.Add(this.DirAddButton);
			this.panel2.Dock = DockStyle.Bottom;
			this.panel2.Location = new Point(0, 253);
			this.panel2.Name = "panel2";
			this.panel2.Size = new Size(630, 40);
			this.panel2.TabIndex = 6;
			this.DirRemoveButton.Location = new Point(106, 8);
			this.DirRemoveButton.Name = "DirRemoveButton";
			this.DirRemoveButton.Size = new Size(88, 23);
			this.DirRemoveButton.TabIndex = 5;
			this.DirRemoveButton.Text = "Remove";
			this.DirRemoveButton.UseCompatibleTextRendering = true;
			this.DirRemoveButton.Click += this.DirRemoveButton_Click;
			this.DirAddButton.Location = new Point(10, 8);
			this.DirAddButton.Name = "DirAddButton";
			this.DirAddButton.Size = new Size(88, 23);
			this.DirAddButton.TabIndex = 4;
			this.DirAddButton.Text = "Add...";
			this.DirAddButton.UseCompatibleTextRendering = true;
			this.DirAddButton.Click += this.DirAddButton_Click;
			this.label9.BorderStyle = BorderStyle.Fixed3D;
			this.label9.Dock = DockStyle.Top;
			this.label9.Location = new Point(0, 0);
			this.label9.Name = "label9";
			this.label9.Size = new Size(630, 24);
			this.label9.TabIndex = 0;
			this.label9.Text = "Add folders to be scanned (only folder details will be exported)";
			this.label9.TextAlign = ContentAlignment.MiddleLeft;
			this.RegistryTab.Controls.Add(this.panel4);
			this.RegistryTab.Controls.Add(this.panel3);
			this.RegistryTab.Controls.Add(this.label10);
			this.RegistryTab.Location = new Point(4, 26);
			this.RegistryTab.Name = "RegistryTab";
			this.RegistryTab.Size = new Size(630, 293);
			this.RegistryTab.TabIndex = 4;
			this.RegistryTab.Text = "Registry";
			this.RegistryTab.UseVisualStyleBackColor = true;
			this.panel4.Controls.Add(this.RegList);
			this.panel4.Controls.Add(this.KeyTextBox);
			this.panel4.Dock = DockStyle.Fill;
			this.panel4.Location = new Point(0, 24);
			this.panel4.Name = "panel4";
			this.panel4.Size = new Size(630, 229);
			this.panel4.TabIndex = 6;
			this.RegList.Columns.AddRange(new ColumnHeader[1] { this.columnHeader4 });
			this.RegList.Dock = DockStyle.Fill;
			this.RegList.HeaderStyle = ColumnHeaderStyle.None;
			this.RegList.HideSelection = false;
			this.RegList.Location = new Point(0, 0);
			this.RegList.Name = "RegList";
			this.RegList.Size = new Size(630, 204);
			this.RegList.TabIndex = 1;
			this.RegList.UseCompatibleStateImageBehavior = false;
			this.RegList.View = View.Details;
			this.RegList.SelectedIndexChanged += this.RegList_SelectedIndexChanged;
			this.columnHeader4.Width = 500;
			this.KeyTextBox.Dock = DockStyle.Bottom;
			this.KeyTextBox.Location = new Point(0, 204);
			this.KeyTextBox.Name = "KeyTextBox";
			this.KeyTextBox.Size = new Size(630, 25);
			this.KeyTextBox.TabIndex = 2;
			this.panel3.Controls.Add(this.RegRemoveButton);
			this.panel3.Controls.Add(this.RegAddButton);
			this.panel3.Dock = DockStyle.Bottom;
			this.panel3.Location = new Point(0, 253);
			this.panel3.Name = "panel3";
			this.panel3.Size = new Size(630, 40);
			this.panel3.TabIndex = 5;
			this.RegRemoveButton.Location = new Point(106, 8);
			this.RegRemoveButton.Name = "RegRemoveButton";
			this.RegRemoveButton.Size = new Size(88, 23);
			this.RegRemoveButton.TabIndex = 4;
			this.RegRemoveButton.Text = "Remove";
			this.RegRemoveButton.UseCompatibleTextRendering = true;
			this.RegRemoveButton.Click += this.RegRemoveButton_Click;
			this.RegAddButton.Location = new Point(10, 8);
			this.RegAddButton.Name = "RegAddButton";
			this.RegAddButton.Size = new Size(88, 23);
			this.RegAddButton.TabIndex = 3;
			this.RegAddButton.Text = "Add";
			this.RegAddButton.UseCompatibleTextRendering = true;
			this.RegAddButton.Click += this.RegAddButton_Click;
			this.label10.BorderStyle = BorderStyle.Fixed3D;
			this.label10.Dock = DockStyle.Top;
			this.label10.Location = new Point(0, 0);
			this.label10.Name = "label10";
			this.label10.Size = new Size(630, 24);
			this.label10.TabIndex = 0;
			this.label10.Text = "Add directory keys to be exported";
			this.label10.TextAlign = ContentAlignment.MiddleLeft;
			this.MyOKButton.Location = new Point(246, 344);
			this.MyOKButton.Name = "MyOKButton";
			this.MyOKButton.Size = new Size(75, 23);
			this.MyOKButton.TabIndex = 13;
			this.MyOKButton.Text = "OK";
			this.MyOKButton.UseCompatibleTextRendering = true;
			this.MyOKButton.UseVisualStyleBackColor = true;
			this.MyOKButton.Click += this.MyOKButton_Click;
			this.MyCancelButton.Location = new Point(339, 344);
			this.MyCancelButton.Name = "MyCancelButton";
			this.MyCancelButton.Size = new Size(75, 23);
			this.MyCancelButton.TabIndex = 14;
			this.MyCancelButton.Text = "Cancel";
			this.MyCancelButton.UseCompatibleTextRendering = true;
			this.MyCancelButton.UseVisualStyleBackColor = true;
			this.MyCancelButton.Click += this.MyCancelButton_Click;
			base.AutoScaleDimensions = new SizeF(8f, 17f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(660, 377);
			base.Controls.Add(this.MyCancelButton);
			base.Controls.Add(this.MyOKButton);
			base.Controls.Add(this.tabControl1);
			base.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "InspectionOptions";
			base.ShowInTaskbar = false;
			base.SizeGripStyle = SizeGripStyle.Hide;
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Inspection Options";
			this.tabControl1.ResumeLayout(false);
			this.MessageTab.ResumeLayout(false);
			this.FilesTab.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.FoldersTab.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.RegistryTab.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.panel4.PerformLayout();
			this.panel3.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		/// <summary>
		/// id.files, id.dirs and id.reg_keys must not be null, since each one is enumerated.
		/// </summary>
		public InspectionOptions(INSPECTION_DATA id)
		{
			this.id = id;
			this.InitializeComponent();
			// The message is restored from its RTF form so its formatting survives. msg_txt is
			// never read here; it is only written on OK.
			this.MessageTextBox.Rtf = id.msg_rtf;
			this.add_List_to_ListView(this.FileList, id.files);
			this.add_List_to_ListView(this.DirList, id.dirs);
			this.add_List_to_ListView(this.RegList, id.reg_keys);
		}

		/// <summary>
		/// Appends in list order and keeps any duplicates; an empty list adds nothing.
		/// </summary>
		private void add_List_to_ListView(ListView lv, List<string> list)
		{
			foreach (string item in list)
			{
				lv.Items.Add(item);
			}
		}

		/// <summary>
		/// Results are written into id only on OK. Cancel leaves id as it was given.
		/// </summary>
		private void MyOKButton_Click(object sender, EventArgs e)
		{
			this.id.msg_txt = this.MessageTextBox.Text;
			this.id.msg_rtf = this.MessageTextBox.Rtf;
			// Fresh lists replace the old ones, so removals made in the dialog carry over. Items
			// keep their on-screen order.
			this.id.files = this.get_List_from_ListView(this.FileList);
			this.id.dirs = this.get_List_from_ListView(this.DirList);
			this.id.reg_keys = this.get_List_from_ListView(this.RegList);
			// When the form is shown with ShowDialog, setting DialogResult closes it.
			base.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Returns a new list of item texts in display order. An empty list view gives an empty
		/// list, not null.
		/// </summary>
		private List<string> get_List_from_ListView(ListView lv)
		{
			List<string> list = new List<string>();
			foreach (ListViewItem item in lv.Items)
			{
				list.Add(item.Text);
			}
			return list;
		}

		private void AddFileButton_Click(object sender, EventArgs earg)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Title = "Select files to upload";
			openFileDialog.Filter = "All files (*.*)|*.*";
			openFileDialog.FilterIndex = 1;
			openFileDialog.Multiselect = true;
			// If the picker is cancelled, nothing is added. Unlike registry keys, file names are
			// not checked for duplicates.
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				foreach (string file_name in openFileDialog.FileNames)
				{
					this.FileList.Items.Add(file_name);
				}
			}
		}

		private void RemoveFileButton_Click(object sender, EventArgs earg)
		{
			if (this.FileList.SelectedItems.Count > 0)
			{
				foreach (ListViewItem selectedItem in this.FileList.SelectedItems)
				{
					selectedItem.Remove();
				}
			}
		}

		private void PasteButton_Click(object sender, EventArgs earg)
		{
			// Inserts clipboard content at the caret, replacing any selection. Focus then returns
			// to the text box from the button.
			this.MessageTextBox.Paste();
			this.MessageTextBox.Focus();
		}

		private void DirRemoveButton_Click(object sender, EventArgs earg)
		{
			if (this.DirList.SelectedItems.Count > 0)
			{
				foreach (ListViewItem selectedItem in this.DirList.SelectedItems)
				{
					selectedItem.Remove();
				}
			}
		}

		private void RegRemoveButton_Click(object sender, EventArgs earg)
		{
			if (this.RegList.SelectedItems.Count > 0)
			{
				foreach (ListViewItem selectedItem in this.RegList.SelectedItems)
				{
					selectedItem.Remove();
				}
				// The text box held the key copied by the selection handler, so it is cleared
				// along with the selection to avoid leaving a removed key ready to re-add.
				this.RegList.SelectedItems.Clear();
				this.KeyTextBox.Text = "";
			}
		}

		private void DirAddButton_Click(object sender, EventArgs earg)
		{
			BrowseInfo browseInfo = new BrowseInfo();
			// Passing this form's handle as owner keeps the folder browser in front of this
			// dialog.
			browseInfo.hWndOwner = base.Handle.ToInt32();
			IntPtr title_ptr = Marshal.StringToHGlobalAuto("Select a folder to exported");
			browseInfo.lpszTitle = title_ptr.ToInt32();
			browseInfo.ulFlags = BrowseInfoFlags.BIF_RETURNONLYFSDIRS | BrowseInfoFlags.BIF_DONTGOBELOWDOMAIN | BrowseInfoFlags.BIF_NEWDIALOGSTYLE | BrowseInfoFlags.BIF_NONEWFOLDERBUTTON;
			// The shell folder dialog needs COM set up on this thread, so it is started just
			// before the call and shut down right after it.
			BROWSE_FOR_FOLDER.CoInitialize(0u);
			int pidl = BROWSE_FOR_FOLDER.SHBrowseForFolder(browseInfo);
			BROWSE_FOR_FOLDER.CoUninitialize();
			// The title string is freed only after the dialog has closed, because browseInfo holds
			// a pointer to it for as long as the dialog is open.
			Marshal.FreeHGlobal(title_ptr);
			// A zero result means the user chose no folder, so nothing is added.
			if (pidl > 0)
			{
				// The pidl is turned into a path before CoTaskMemFree releases it; freeing it
				// first would leave nothing valid to read.
				this.DirList.Items.Add(BROWSE_FOR_FOLDER.GetPathFromPidl(pidl));
				BROWSE_FOR_FOLDER.CoTaskMemFree(pidl);
			}
		}

		private void RegAddButton_Click(object sender, EventArgs earg)
		{
			// Trimming makes input that is only whitespace count as empty.
			string key = this.KeyTextBox.Text.Trim();
			if (key.Length == 0)
			{
				MessageBox.Show(this, "Enter a new key in the input field then select Add", "Inspection Wizard", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			else
			{
				string reg_path = key;
				// A copy goes in by ref so the text kept in the list stays exactly as typed. A
				// null result means the key is not under a standard root key.
				if (InspectionWizard.prep_reg_path(ref reg_path) == null)
				{
					MessageBox.Show(this, "The key must begin with one of the standard root keys:\r\n\r\n  HKEY_LOCAL_MACHINE\r\n  HKEY_CURRENT_USER\r\n  HKEY_CLASSES_ROOT\r\n  HKEY_USERS\r\n  HKEY_CURRENT_CONFIG", "Inspection Wizard", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
				else
				{
					bool already_listed = false;
					foreach (ListViewItem item in this.RegList.Items)
					{
						// Keys are compared without regard to case. A duplicate is not added, but
						// the input is still cleared.
						if (string.Compare(item.Text, key, true) == 0)
						{
							already_listed = true;
							break;
						}
					}
					if (!already_listed)
					{
						this.RegList.Items.Add(key);
					}
					// The selection handler fills the text box only when an item is selected, so
					// clearing the selection here keeps the text box empty.
					this.RegList.SelectedItems.Clear();
					this.KeyTextBox.Text = "";
				}
			}
			// Focus returns to the key box in every branch, so the next key can be typed at once.
			this.KeyTextBox.Focus();
		}

		private void RegList_SelectedIndexChanged(object sender, EventArgs earg)
		{
			// When the selection is cleared, the text box keeps whatever it holds.
			if (this.RegList.SelectedItems.Count > 0)
			{
				// Only the first selected key is copied into the text box.
				this.KeyTextBox.Text = this.RegList.SelectedItems[0].Text;
			}
		}

		private void MyCancelButton_Click(object sender, EventArgs e)
		{
			// Only the dialog result is set; the controls' contents are discarded.
			base.DialogResult = DialogResult.Cancel;
		}
	}
}
