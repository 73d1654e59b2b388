/*
 * Shows a modal editor for a KEY/VALUE XML document of driver settings. The caller sets
 * registry_root_name and registry_config_input before showing the form. OnLoad hands both to the
 * user control, whose setter deep-copies the document and builds a tree of KEY elements. Selecting
 * a tree node lists that key's VALUE children in a grid. Each edit of a Data cell is written
 * straight into the matching node of the copy. Reading RegistryConfig finishes any open cell edit
 * and returns that copy.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace TalriVia
{
    /// <summary>
    /// The advanced editor of the driver settings: registry_config_input (a KEY/VALUE document) is
    /// shown in casFaxSetup when the form loads; after OK, casFaxSetup.RegistryConfig holds the
    /// edited copy. The input document itself is not changed, so Cancel discards the edits.
    /// </summary>
    class FaxHardwareAdvanced : Form
    {
        private Label InfoLabel;
        private Button MyOKButton;
        private Button MyCancelButton;

        public CasFaxSetupUserControl casFaxSetup;
        public string registry_root_name = String.Empty;
        public XmlDocument registry_config_input = null;

        public FaxHardwareAdvanced(Icon icon)
        {
            InitializeComponent();
            this.Icon = icon;
        }

        private void InitializeComponent()
        {
            this.InfoLabel = new System.Windows.Forms.Label();
            this.casFaxSetup = new TalriVia.CasFaxSetupUserControl();
            this.MyOKButton = new System.Windows.Forms.Button();
            this.MyCancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // InfoLabel
            // 
            this.InfoLabel.Location = new System.Drawing.Point(12, 9);
            this.InfoLabel.Name = "InfoLabel";
            this.InfoLabel.Size = new System.Drawing.Size(660, 20);
            this.InfoLabel.TabIndex = 0;
            this.InfoLabel.Text = "Fax driver settings. Changes are written when the properties are saved.";
            // 
            // casFaxSetup
            // 
            this.casFaxSetup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.casFaxSetup.Location = new System.Drawing.Point(12, 32);
            this.casFaxSetup.Name = "casFaxSetup";
            this.casFaxSetup.Size = new System.Drawing.Size(660, 380);
            this.casFaxSetup.TabIndex = 1;
            // 
            // MyOKButton
            // 
            this.MyOKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.MyOKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.MyOKButton.Location = new System.Drawing.Point(496, 422);
            this.MyOKButton.Name = "MyOKButton";
            this.MyOKButton.Size = new System.Drawing.Size(85, 25);
            this.MyOKButton.TabIndex = 2;
            this.MyOKButton.Text = "OK";
            this.MyOKButton.UseCompatibleTextRendering = true;
            this.MyOKButton.UseVisualStyleBackColor = true;
            // 
            // MyCancelButton
            // 
            this.MyCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.MyCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.MyCancelButton.Location = new System.Drawing.Point(587, 422);
            this.MyCancelButton.Name = "MyCancelButton";
            this.MyCancelButton.Size = new System.Drawing.Size(85, 25);
            this.MyCancelButton.TabIndex = 3;
            this.MyCancelButton.Text = "Cancel";
            this.MyCancelButton.UseCompatibleTextRendering = true;
            this.MyCancelButton.UseVisualStyleBackColor = true;
            // 
            // FaxHardwareAdvanced
            // 
            this.CancelButton = this.MyCancelButton;
            this.ClientSize = new System.Drawing.Size(684, 459);
            this.Controls.Add(this.InfoLabel);
            this.Controls.Add(this.casFaxSetup);
            this.Controls.Add(this.MyOKButton);
            this.Controls.Add(this.MyCancelButton);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.MinimizeBox = false;
            this.Name = "FaxHardwareAdvanced";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Advanced Setup";
            this.ResumeLayout(false);
        }

        protected override void OnLoad(EventArgs e)
        {
            // The caller fills registry_config_input after setting it, so it is read only now.
            casFaxSetup.root_name = registry_root_name;
            // root_name is assigned first because this setter rebuilds the tree at once and labels
            // the top node with root_name.
            casFaxSetup.RegistryConfig = registry_config_input;
            base.OnLoad(e);
        }
    }

    /// <summary>
    /// Edits a copy of a KEY/VALUE document: KEY elements form the tree on the left, the VALUE
    /// elements of the selected key are listed on the right, where their data can be edited.
    /// </summary>
    class CasFaxSetupUserControl : UserControl
    {
        private SplitContainer MySplitContainer;
        private TreeView KeyTreeView;
        private DataGridView ValueGridView;
        private DataGridViewTextBoxColumn NameColumn;
        private DataGridViewTextBoxColumn TypeColumn;
        private DataGridViewTextBoxColumn DataColumn;

        /// <summary>
        /// The deep copy this control owns. Tree node Tags and grid row Tags point to nodes inside
        /// it, so every edit changes this copy and never the caller's input.
        /// </summary>
        private XmlDocument registry_config = null;
        /// <summary>
        /// Used only as the text of the top tree node, and read only when fill_tree runs.
        /// </summary>
        public string root_name = String.Empty;

        public CasFaxSetupUserControl()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.MySplitContainer = new System.Windows.Forms.SplitContainer();
            this.KeyTreeView = new System.Windows.Forms.TreeView();
            this.ValueGridView = new System.Windows.Forms.DataGridView();
            this.NameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TypeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DataColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MySplitContainer.Panel1.SuspendLayout();
            this.MySplitContainer.Panel2.SuspendLayout();
            this.MySplitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // MySplitContainer
            // 
            this.MySplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MySplitContainer.Name = "MySplitContainer";
            this.MySplitContainer.Panel1.Controls.Add(this.KeyTreeView);
            this.MySplitContainer.Panel2.Controls.Add(this.ValueGridView);
            this.MySplitContainer.Size = new System.Drawing.Size(660, 380);
            this.MySplitContainer.SplitterDistance = 220;
            this.MySplitContainer.TabIndex = 0;
            // 
            // KeyTreeView
            // 
            this.KeyTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.KeyTreeView.HideSelection = false;
            this.KeyTreeView.Name = "KeyTreeView";
            this.KeyTreeView.TabIndex = 0;
            this.KeyTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.KeyTreeView_AfterSelect);
            // 
            // NameColumn
            // 
            this.NameColumn.HeaderText = "Name";
            this.NameColumn.Name = "NameColumn";
            this.NameColumn.ReadOnly = true;
            this.NameColumn.Width = 140;
            // 
            // TypeColumn
            // 
            this.TypeColumn.HeaderText = "Type";
            this.TypeColumn.Name = "TypeColumn";
            this.TypeColumn.ReadOnly = true;
            this.TypeColumn.Width = 70;
            // 
            // DataColumn
            // 
            this.DataColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.DataColumn.HeaderText = "Data";
            this.DataColumn.Name = "DataColumn";
            // 
            // ValueGridView
            // 
            this.ValueGridView.AllowUserToAddRows = false;
            this.ValueGridView.AllowUserToDeleteRows = false;
            this.ValueGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                        this.NameColumn,
                        this.TypeColumn,
                        this.DataColumn});
            this.ValueGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ValueGridView.Name = "ValueGridView";
            this.ValueGridView.RowHeadersVisible = false;
            this.ValueGridView.TabIndex = 0;
            this.ValueGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.ValueGridView_CellValueChanged);
            // 
            // CasFaxSetupUserControl
            // 
            this.Controls.Add(this.MySplitContainer);
            this.Name = "CasFaxSetupUserControl";
            this.Size = new System.Drawing.Size(660, 380);
            this.MySplitContainer.Panel1.ResumeLayout(false);
            this.MySplitContainer.Panel2.ResumeLayout(false);
            this.MySplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Setting takes a copy of the document and shows it; reading returns the edited copy.
        /// </summary>
        public XmlDocument RegistryConfig
        {
            get
            {
                // A cell still being edited is written back first.
                ValueGridView.EndEdit();
                // Null when the setter was given null.
                return registry_config;
            }
            set
            {
                // CloneNode(true) on an XmlDocument returns a new XmlDocument, so the cast holds.
                // Later edits never reach the value passed in.
                registry_config = (value == null) ? null : (XmlDocument)value.CloneNode(true);
                fill_tree();
            }
        }

        private void fill_tree()
        {
            KeyTreeView.BeginUpdate();
            KeyTreeView.Nodes.Clear();
            // The old rows are cleared too, because their Tags point into the previous copy.
            ValueGridView.Rows.Clear();
            if (registry_config != null && registry_config.DocumentElement != null)
            {
                // Values on the document element belong to the root key itself.
                TreeNode root = new TreeNode(root_name);
                root.Tag = registry_config.DocumentElement;
                add_keys(root, registry_config.DocumentElement);
                KeyTreeView.Nodes.Add(root);
                root.Expand();
                // Selecting the root raises AfterSelect, which lists the root's own values in the
                // grid.
                KeyTreeView.SelectedNode = root;
            }
            KeyTreeView.EndUpdate();
        }

        /// <summary>
        /// Walks the tree depth first. "KEY" is a relative path, so only direct KEY children are
        /// taken at each level. A KEY with no name attribute gets an empty label. Each child is
        /// attached only after its own subtree has been built.
        /// </summary>
        private static void add_keys(TreeNode tn, XmlNode key_node)
        {
            foreach (XmlNode n in key_node.SelectNodes("KEY"))
            {
                XmlAttribute a = n.Attributes["name"];
                TreeNode child = new TreeNode((a == null) ? String.Empty : a.Value);
                child.Tag = n;
                add_keys(child, n);
                tn.Nodes.Add(child);
            }
        }

        private void KeyTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            ValueGridView.Rows.Clear();
            // The Tag holds the KEY element, or the document element for the root.
            XmlNode key_node = (e.Node == null) ? null : (XmlNode)e.Node.Tag;
            if (key_node == null)
            {
                return;
            }
            // Only the selected key's direct VALUE children are listed. Values of nested keys
            // appear when those keys are selected.
            foreach (XmlNode n in key_node.SelectNodes("VALUE"))
            {
                XmlAttribute name = n.Attributes["name"];
                XmlAttribute type = n.Attributes["type"];
                // The Data column shows InnerText, so any markup inside a VALUE is shown as
                // flattened text.
                int i = ValueGridView.Rows.Add((name == null) ? String.Empty : name.Value,
                                               (type == null) ? String.Empty : type.Value,
                                               n.InnerText);
                // Set after Add, so filling the rows writes nothing back.
                ValueGridView.Rows[i].Tag = n;
            }
        }

        private void ValueGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Header cells (row -1) and the read-only Name and Type columns are ignored, so only
            // Data edits go back to the document.
            if (e.RowIndex < 0 || e.ColumnIndex != DataColumn.Index)
            {
                return;
            }
            DataGridViewRow row = ValueGridView.Rows[e.RowIndex];
            // A row without an XmlNode Tag is skipped, and its edit then stays only in the grid.
            XmlNode n = row.Tag as XmlNode;
            if (n != null)
            {
                object v = row.Cells[e.ColumnIndex].Value;
                // A cleared cell arrives as null and becomes empty text. For example, deleting "5"
                // leaves that VALUE element with no content.
                n.InnerText = (v == null) ? String.Empty : v.ToString();
            }
        }
    }
}
