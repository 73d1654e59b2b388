/*
 * Edits a registry-shaped XML configuration for fax drivers and their ports, reports the state of
 * a loader through Global.xml, paints a gradient panel, and hosts a properties dialog that saves
 * by stopping a service, saving, and starting it again. DRIVERS_CONFIG treats KEY elements as
 * registry keys and VALUE elements as named string values, and keeps a comma-separated "order"
 * value under the IcanFax key in step with added and removed ports. FaxProperties collects pending
 * changes in its own fields and writes them into Program.drivers_cfg only inside
 * save_config_callback. UnloadReload calls that callback between its stop-service and
 * start-service steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;




namespace TalriVia
{
    /// <summary>
    /// XmlDocument that models a registry tree: a KEY element with a name attribute is a key, and a
    /// VALUE element with name and type attributes is a string value. Every lookup builds an XPath
    /// predicate from the given name.
    /// </summary>
    class DRIVERS_CONFIG : System.Xml.XmlDocument
    {
        /// <summary>
        /// Name of the root-level VALUE that holds the license key.
        /// </summary>
        public const string Product_Key = "product key";
        /// <summary>
        /// Only fetches the registry root and two tag lists; no XML is loaded, so DocumentElement
        /// stays null until LoadXml is called.
        /// </summary>
        public DRIVERS_CONFIG()
        {
            HKLM_reg_root = Program.get_HKLM_reg_root();
            READ_CONFIG_SETTINGS_cmd_xml = CASFAX.get_TAGLIST("READ_CONFIG_SETTINGS");
            WRITE_CONFIG_SETTINGS_cmd_xml = CASFAX.get_TAGLIST("WRITE_CONFIG_SETTINGS");
        }
        /// <summary>
        /// With no document loaded, DocumentElement is null, so get returns null and set does
        /// nothing, because both helpers skip a null parent.
        /// </summary>
        public string license_key {
            get { return GetRegistryValue(DocumentElement, Product_Key); }
            set { SetRegistryStr(DocumentElement, Product_Key, value); }
        }

        /// <summary>
        /// A missing or empty parameter gives 0, and so does text TryParse rejects, because
        /// TryParse sets n to 0 on failure; "8" gives 8 and "eight" gives 0.
        /// </summary>
        public int licensed_ip_fax_port_count
        {
            get
            {
                Int32 n = 0;
                string s = get_license_param("IPFaxPorts");
                if (!string.IsNullOrEmpty(s))
                {
                    Int32.TryParse(s, out n);
                }
                return n;
            }
        }
        /// <summary>
        /// Always reads the parameter from the currently stored license_key, not from a key still
        /// pending in the dialog.
        /// </summary>
        public string get_license_param(string param) { return CASFAX.get_license_param(license_key, param); }
        public string HKLM_reg_root;
        public string READ_CONFIG_SETTINGS_cmd_xml;
        public string WRITE_CONFIG_SETTINGS_cmd_xml;
        /// <summary>
        /// The returned name is both the KEY name under the root and the fax_driver_name value
        /// written on IcanFax port entries; any enum value outside these three throws.
        /// </summary>
        public string GetDriverName(FaxHardwareTypes driverType)
        {
            switch (driverType)
            {
                case FaxHardwareTypes.IcanFax:
                    return "IcanFax";
                case FaxHardwareTypes.IP_FAX:
                    return "IP_FAX";
                case FaxHardwareTypes.DotFaxPlugin:
                    return "DOTFAX_PLUGIN";
                default:
                    throw new Exception("Unknown Type");
            }
        }

        /// <summary>
        /// Looks only at direct children of the root element.
        /// </summary>
        public XmlNode GetDriverNode(FaxHardwareTypes fht)
        {
            return XmlDoc.GetElement(DocumentElement, "KEY[@name='" + GetDriverName(fht) + "']");
        }

        /// <summary>
        /// Creates the port under its own driver key and under the IcanFax key, then appends it to
        /// the order list. For IP_FAX, phone_number is sip_proxy_user_name when that is set,
        /// otherwise the last four characters of the port name: with no user name, "SIPPORT0012"
        /// gives "0012". A port name shorter than four characters takes the user name value as it
        /// is.
        /// </summary>
        public void AddFaxPort(FaxHardwareTypes fht, XmlNode driverNode, XmlNode icanFaxNode, string portName)
        {
            // Whether the port exists is decided only by the IcanFax entry, so a port already
            // present there is left unchanged on its driver side too.
            if (null == GetPortNode(icanFaxNode, portName))    // not process again
            {
                XmlNode keyNode = CreateRegistryKey(driverNode, portName);
                if (fht == FaxHardwareTypes.IP_FAX)
                {
                    string userName = GetRegistryValue(driverNode, "sip_proxy_user_name");
                    if (!string.IsNullOrEmpty(userName) || portName.Length < 4)
                    {
                        SetRegistryStr(keyNode, "phone_number", userName);
                    }
                    else // create phone number from port name
                    {
                        SetRegistryStr(keyNode, "phone_number", portName.Substring(portName.Length - 4));
                    }
                }
                // This second entry links the port to its driver by name and marks it for both
                // incoming and outgoing fax.
                keyNode = CreateRegistryKey(icanFaxNode, portName);
                SetRegistryStr(keyNode, "mode", "fax_in, fax_out");
                SetRegistryStr(keyNode, "fax_driver_name", GetDriverName(fht));

                AddRemovePortOrder(portName, true);
            }
        }

        /// <summary>
        /// Edits the comma-separated "order" value of the IcanFax key, which it looks up itself.
        /// Matching compares whole items exactly. With "A,B", adding "C" gives "A,B,C", adding "B"
        /// leaves "A,B", and removing "A" gives "B"; removing the last name leaves an empty string.
        /// </summary>
        public void AddRemovePortOrder(string PortName, bool add)
        {
            XmlNode driverNode = GetDriverNode(FaxHardwareTypes.IcanFax);
            string order = GetRegistryValue(driverNode, "order");
            // A missing value counts as empty, so the first add stores just the port name with no
            // comma.
            if (null == order)
                order = string.Empty;
            if (add)
            {
                if (order == string.Empty)
                    order = PortName;
                else if (new List<string>(order.Split(',')).Contains(PortName) == false)
                    order += "," + PortName;
            }
            else
            {
                if (order != string.Empty)
                {
                    List<string> names = new List<string>(order.Split(','));
                    // List.Remove drops only the first matching item.
                    names.Remove(PortName);
                    order = string.Join(",", names.ToArray());
                }
            }
            // Written back even when unchanged; if there is no IcanFax key, SetRegistryStr skips
            // the write.
            UpdateOrderedPortList(GetDriverNode(FaxHardwareTypes.IcanFax), order);
        }

        public void UpdateOrderedPortList(XmlNode icanFaxNode, string order)
        {
            SetRegistryStr(icanFaxNode, "order", order);
        }

        /// <summary>
        /// Removes the port from each node on its own, so a port present on only one side is still
        /// cleaned up. The order list changes only when something was removed, and the return value
        /// says whether it was.
        /// </summary>
        public bool RemoveFaxPort(XmlNode driverNode, XmlNode icanFaxNode, string portName)
        {
            XmlNode n;
            bool removed = false;
            if ((n = GetPortNode(icanFaxNode, portName)) != null)
            {
                n.ParentNode.RemoveChild(n);
                removed = true;
            }
            if ((n = GetPortNode(driverNode, portName)) != null)
            {
                n.ParentNode.RemoveChild(n);
                removed = true;
            }
            if (removed)
            {
                AddRemovePortOrder(portName, false);
            }
            return removed;
        }

        /// <summary>
        /// Counts every direct KEY child; a null driver node gives 0.
        /// </summary>
        public int GetPortCount(XmlNode driverNode)
        {
            int count = 0;
            if (driverNode != null)
            {
                count = driverNode.SelectNodes("KEY").Count;
            }
            return count;
        }


        /// <summary>
        /// Returns the direct KEY child with that name, or null when the parent is null or has no
        /// match.
        /// </summary>
        public XmlNode GetPortNode(XmlNode driverNode, string portName)
        {
            if (null == driverNode)
                return null;
            else
                return driverNode.SelectSingleNode("KEY[@name='" + portName + "']");
        }

        /// <summary>
        /// Get-or-create: calling it twice with the same name returns the same element instead of
        /// adding a second one.
        /// </summary>
        public XmlNode CreateRegistryKey(XmlNode pNode, string Name)
        {
            XmlNode node = XmlDoc.GetElement(pNode, "KEY[@name='" + Name + "']");
            if (null == node)
            {
                node = XmlDoc.AddElement(pNode, "KEY");
                XmlDoc.AddAttribute(node, "name", Name);
            }
            return node;
        }

        /// <summary>
        /// Returns null both for a null parent and for a missing value, so callers can tell
        /// "absent" from an empty string.
        /// </summary>
        public string GetRegistryValue(XmlNode pNode, string Name)
        {
            if (pNode == null)
                return null;
            XmlNode node = XmlDoc.GetElement(pNode, "VALUE[@name='" + Name + "']");
            if (node == null)
                return null;
            else
                return node.InnerText;
        }

        /// <summary>
        /// Updates the text of an existing VALUE and leaves its type attribute alone; only a newly
        /// created VALUE is marked REG_SZ. A null parent is ignored.
        /// </summary>
        public void SetRegistryStr(XmlNode pNode, string Name, string Data)
        {
            if (pNode != null)
            {
                XmlNode node = XmlDoc.GetElement(pNode, "VALUE[@name='" + Name + "']");
                if (node == null)
                {
                    node = XmlDoc.AddElement(pNode, "VALUE", Data);
                    XmlDoc.AddAttribute(node, "name", Name);
                    XmlDoc.AddAttribute(node, "type", "REG_SZ");
                }
                else
                {
                    node.InnerText = Data;
                }
            }
        }
    }
}

namespace TalriVia
{

    /// <summary>
    /// Static helpers that read loader state from Global.xml in the application's startup folder.
    /// </summary>
    class LDR_UTIL
    {
        private static string get_global_xml_dir() { return Application.StartupPath; }

        /// <summary>
        /// Returns false only when reading the global state gives no error, the state is not
        /// USER_PROVIDED_GLOBAL, and the loader reports no error for the current config file. Every
        /// other case, including any exception, returns true.
        /// </summary>
        public static bool is_with_error()
        {
            try
            {
                GLOBAL_LOAD_STATE gs = new GLOBAL_LOAD_STATE(get_global_xml_dir());
                if ((null == gs.set_state()) && (gs.load_state != GLOBAL_LOAD_STATE.LOAD_STATE.USER_PROVIDED_GLOBAL))
                {
                    return (get_specific_loader_error(Program.umfu.cfg_xml_filename) != null);
                }
            }
            catch { }
            return true;
        }

        /// <summary>
        /// Polls max_seconds*2+1 times at half-second intervals, so 30 means 61 checks and about
        /// 30.5 seconds at most. It stops early on a state error or on the BEGINNING or
        /// USER_PROVIDED_GLOBAL state. Any exception silently ends the wait.
        /// </summary>
        public static void wait_for_load(int max_seconds)
        {
            try
            {
                GLOBAL_LOAD_STATE gs = new GLOBAL_LOAD_STATE(get_global_xml_dir());
                for (int i = (max_seconds * 2) ; i >= 0; --i )
                {
                    if (( null != gs.set_state() ) || 
                        ( gs.load_state == GLOBAL_LOAD_STATE.LOAD_STATE.BEGINNING ) || 
                        ( gs.load_state == GLOBAL_LOAD_STATE.LOAD_STATE.USER_PROVIDED_GLOBAL ) )
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(500);      // wait for 0.5 seconds
                    // Pumps window messages so the calling dialog keeps repainting while this loop
                    // blocks the UI thread.
                    Application.DoEvents();
                }
            }
            catch { }
        }

        /// <summary>
        /// Any exception from the query yields null, so a failed query counts as "no error" to
        /// is_with_error.
        /// </summary>
        private static XmlNode get_specific_loader_error(string loader_config_filename)
        {
            XmlNode err = null;
            try 
            {
                bool isRunning;
                LOADER_CLIENT.get_load_state(loader_config_filename, out isRunning, out err);
            }
            catch { }
            return err;
        }

        /// <summary>
        /// Returns text for display: the fields of the error node in a fixed order, or else the
        /// FB_ERROR message, or the text of any exception. With none of these it returns an empty
        /// string.
        /// </summary>
        public static string get_log_error()
        {
            StringWriter sw = new StringWriter();
            try
            {
                GLOBAL_LOAD_STATE gs = new GLOBAL_LOAD_STATE(get_global_xml_dir());
                XmlNode err_node;
                FB_ERROR e = gs.set_state(out err_node);
                if (err_node != null)
                {
                    LDR_UTIL.append_node_text(err_node, "FileName", sw);
                    LDR_UTIL.append_node_text(err_node, "Description", sw);
                    LDR_UTIL.append_node_text(err_node, "Version", sw);
                    LDR_UTIL.append_node_text(err_node, "State", sw);
                    LDR_UTIL.append_node_text(err_node, "Output", sw);
                }
                else if (e != null)
                {
                    sw.WriteLine(e.error_message);
                }
            }
            catch (Exception e) { sw.WriteLine(e.ToString()); }
            return sw.ToString();
        }

        private static void append_node_text(XmlNode node, string xpath, StringWriter sw)
        {
            node = node.SelectSingleNode(xpath);
            // Each field is written as a "[Name]" heading, its text and a blank line; a missing
            // child shows "Unknown".
            string s = (null == node) ? "Unknown" : node.InnerText;
            sw.Write('['); sw.Write(xpath); sw.WriteLine(']');
            sw.WriteLine(s);
            sw.WriteLine();
        }

        public static string get_Global_xml_filename() { return System.IO.Path.Combine(get_global_xml_dir(), "Global.xml"); }

        /// <summary>
        /// Takes the first config file listed in Global.xml and swaps its extension, so
        /// "C:\x\fax.xml" becomes "C:\x\fax.log.xml". Returns null when reading Global.xml reports
        /// an error or anything throws, including an empty file list.
        /// </summary>
        public static string get_log_filename()
        {
            try
            {
                GLOBAL_XML_CFG _global = new GLOBAL_XML_CFG();
                if (null == _global.read_global_cfg(get_Global_xml_filename()))
                {
                    return System.IO.Path.ChangeExtension(_global.all_cfg_file_names[0], ".log.xml");
                }
            }
            catch { }
            return null;
        }

        public LDR_UTIL() { }

    }


    /// <summary>
    /// Panel with a vertical white-to-dark gradient background and an etched 3D border;
    /// ResizeRedraw makes it repaint the whole area on every resize.
    /// </summary>
    class FillPanel : Panel
    {
        public bool draw_for_main_program = false;

        public FillPanel()
        {
            this.SetStyle(ControlStyles.ResizeRedraw, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
	        if (!draw_for_main_program)
	        {
                ControlPaint.DrawBorder3D(e.Graphics, this.DisplayRectangle, Border3DStyle.Etched);
                return;
            }
	            // main dialog 
	        Rectangle r = this.DisplayRectangle;
	        // Extending the rectangle 20 pixels below the panel moves the bottom edge of the
	        // border out of view, leaving only the top and sides visible.
	        r = new Rectangle(r.X, this.DisplayRectangle.Y, this.DisplayRectangle.Width, (this.DisplayRectangle.Height + 20));
            ControlPaint.DrawBorder3D(e.Graphics, r, Border3DStyle.Etched);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // LinearGradientBrush throws for a rectangle with zero width or height, so empty
            // panels are skipped.
            if (this.DisplayRectangle.Height > 0)
            {
                if (this.DisplayRectangle.Width > 0)
                {
                    using (LinearGradientBrush br = new LinearGradientBrush(this.DisplayRectangle, System.Drawing.Color.White, System.Drawing.Color.Black, LinearGradientMode.Vertical))
                    {
                        Blend blend = new Blend();
                        // Factors are the share of Black at each position: the top 20% stays pure
                        // white, 60% of the height is 2% black, and the bottom reaches 20%.
                        blend.Positions = new float[5] { 0f, 0.2f, 0.6f, 0.8f, 1.0f };
                        blend.Factors = new float[5] { 0f, 0f, 0.02f, 0.07f, 0.2f };
                        br.Blend = blend;
                        e.Graphics.FillRectangle(br, this.DisplayRectangle);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Properties dialog with a Connection tab and a License tab. Edits are held in
    /// advanced_settings_xml, new_license_key and the SMTP control until Save runs the
    /// stop/save/start sequence.
    /// </summary>
    class FaxProperties : Form, INPUT_STATUS
    {
        private System.ComponentModel.IContainer components = null;
        private TabControl ConfigTabControl;
        private TabPage SETUP_TAB;
        private Button MyOKButton;
        private Button MyCancelButton;
        private Button AdvancedSettingsButton;
        private ToolStripMenuItem SaveInstallFileMenuItem;
        private TabPage LICENSE_TAB;
        private FlowLayoutPanel flowLayoutPanel1;
        private Label label1;
        private TextBox LicenseTextBox;
        private Button ChangeLicenseButton;
        private Label LicenseInfoLabel;

        /// <summary>
        /// Null until the Advanced dialog is accepted; once set, it replaces the whole drivers
        /// configuration at save time.
        /// </summary>
        public XmlDocument advanced_settings_xml = null;
        private SmtpClientUserControl client_uc;
        private LinkLabel TestMessageLinkLabel;
        /// <summary>
        /// Null means the license key is unchanged.
        /// </summary>
        private string new_license_key = null;


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ConfigTabControl = new System.Windows.Forms.TabControl();
            this.SETUP_TAB = new System.Windows.Forms.TabPage();
            this.TestMessageLinkLabel = new System.Windows.Forms.LinkLabel();
            this.LICENSE_TAB = new System.Windows.Forms.TabPage();
            this.LicenseInfoLabel = new System.Windows.Forms.Label();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.LicenseTextBox = new System.Windows.Forms.TextBox();
            this.ChangeLicenseButton = new System.Windows.Forms.Button();
            this.MyOKButton = new System.Windows.Forms.Button();
            this.MyCancelButton = new System.Windows.Forms.Button();
            this.SaveInstallFileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AdvancedSettingsButton = new System.Windows.Forms.Button();
            this.ConfigTabControl.SuspendLayout();
            this.SETUP_TAB.SuspendLayout();
            this.LICENSE_TAB.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ConfigTabControl
            // 
            this.ConfigTabControl.Controls.Add(this.SETUP_TAB);
            this.ConfigTabControl.Controls.Add(this.LICENSE_TAB);
            this.ConfigTabControl.Location = new System.Drawing.Point(12, 12);
            this.ConfigTabControl.Name = "ConfigTabControl";
            this.ConfigTabControl.SelectedIndex = 0;
            this.ConfigTabControl.Size = new System.Drawing.Size(547, 427);
            this.ConfigTabControl.TabIndex = 0;
            // 
            // SETUP_TAB
            // 
            this.SETUP_TAB.Controls.Add(this.TestMessageLinkLabel);
            this.SETUP_TAB.Location = new System.Drawing.Point(4, 26);
            this.SETUP_TAB.Name = "SETUP_TAB";
            this.SETUP_TAB.Padding = new System.Windows.Forms.Padding(3);
            this.SETUP_TAB.Size = new System.Drawing.Size(539, 397);
            this.SETUP_TAB.TabIndex = 1;
            this.SETUP_TAB.Text = "Connection";
            this.SETUP_TAB.UseVisualStyleBackColor = true;
            // 
            // TestMessageLinkLabel
            // 
            this.TestMessageLinkLabel.AutoSize = true;
            this.TestMessageLinkLabel.Font = new System.Drawing.Font("Arial", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.TestMessageLinkLabel.Location = new System.Drawing.Point(21, 360);
            this.TestMessageLinkLabel.Name = "TestMessageLinkLabel";
            this.TestMessageLinkLabel.Size = new System.Drawing.Size(332, 16);
            this.TestMessageLinkLabel.TabIndex = 2;
            this.TestMessageLinkLabel.TabStop = true;
            this.TestMessageLinkLabel.Text = "Send test e-mail message to From e-mail address";
            this.TestMessageLinkLabel.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.TestMessageLinkLabel_PreviewKeyDown);
            this.TestMessageLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.TestMessageLinkLabel_LinkClicked);
            // 
            // LICENSE_TAB
            // 
            this.LICENSE_TAB.Controls.Add(this.LicenseInfoLabel);
            this.LICENSE_TAB.Controls.Add(this.flowLayoutPanel1);
            this.LICENSE_TAB.Location = new System.Drawing.Point(4, 26);
            this.LICENSE_TAB.Name = "LICENSE_TAB";
            this.LICENSE_TAB.Size = new System.Drawing.Size(539, 397);
            this.LICENSE_TAB.TabIndex = 2;
            this.LICENSE_TAB.Text = "License";
            this.LICENSE_TAB.UseVisualStyleBackColor = true;
            // 
            // LicenseInfoLabel
            // 
            this.LicenseInfoLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.LicenseInfoLabel.Location = new System.Drawing.Point(46, 67);
            this.LicenseInfoLabel.Name = "LicenseInfoLabel";
            this.LicenseInfoLabel.Size = new System.Drawing.Size(447, 45);
            this.LicenseInfoLabel.TabIndex = 3;
            this.LicenseInfoLabel.Text = ".";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.label1);
            this.flowLayoutPanel1.Controls.Add(this.LicenseTextBox);
            this.flowLayoutPanel1.Controls.Add(this.ChangeLicenseButton);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(16, 20);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(510, 40);
            this.flowLayoutPanel1.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.label1.Size = new System.Drawing.Size(89, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "License key:";
            // 
            // LicenseTextBox
            // 
            this.LicenseTextBox.Font = new System.Drawing.Font("Courier New", 9F);
            this.LicenseTextBox.Location = new System.Drawing.Point(98, 3);
            this.LicenseTextBox.Margin = new System.Windows.Forms.Padding(3, 3, 10, 3);
            this.LicenseTextBox.Name = "LicenseTextBox";
            this.LicenseTextBox.ReadOnly = true;
            this.LicenseTextBox.Size = new System.Drawing.Size(266, 24);
            this.LicenseTextBox.TabIndex = 1;
            // 
            // ChangeLicenseButton
            // 
            this.ChangeLicenseButton.Location = new System.Drawing.Point(377, 2);
            this.ChangeLicenseButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this.ChangeLicenseButton.Name = "ChangeLicenseButton";
            this.ChangeLicenseButton.Size = new System.Drawing.Size(97, 24);
            this.ChangeLicenseButton.TabIndex = 2;
            this.ChangeLicenseButton.Text = "Update...";            
            this.ChangeLicenseButton.UseCompatibleTextRendering = true;
            this.ChangeLicenseButton.UseVisualStyleBackColor = true;
            this.ChangeLicenseButton.Click += new System.EventHandler(this.ChangeLicenseButton_Click);
            // 
            // MyOKButton
            // 
            this.MyOKButton.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.MyOKButton.Location = new System.Drawing.Point(374, 447);
            this.MyOKButton.Name = "MyOKButton";
            this.MyOKButton.Size = new System.Drawing.Size(85, 25);
            this.MyOKButton.TabIndex = 2;
            this.MyOKButton.Text = "Save";            
            this.MyOKButton.UseCompatibleTextRendering = true;
            this.MyOKButton.UseVisualStyleBackColor = true;
            this.MyOKButton.Click += this.MyOKButton_Click;
            // 
            // MyCancelButton
            // 
            this.MyCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.MyCancelButton.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.MyCancelButton.Location = new System.Drawing.Point(474, 447);
            this.MyCancelButton.Name = "MyCancelButton";
            this.MyCancelButton.Size = new System.Drawing.Size(85, 25);
            this.MyCancelButton.TabIndex = 3;
            this.MyCancelButton.Text = "Cancel";            
            this.MyCancelButton.UseCompatibleTextRendering = true;
            this.MyCancelButton.UseVisualStyleBackColor = true;
            // 
            // SaveInstallFileMenuItem
            // 
            this.SaveInstallFileMenuItem.Name = "SaveInstallFileMenuItem";
            this.SaveInstallFileMenuItem.Size = new System.Drawing.Size(258, 22);
            // 
            // AdvancedSettingsButton
            // 
            this.AdvancedSettingsButton.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.AdvancedSettingsButton.Location = new System.Drawing.Point(12, 447);
            this.AdvancedSettingsButton.Name = "AdvancedSettingsButton";
            this.AdvancedSettingsButton.Size = new System.Drawing.Size(148, 25);
            this.AdvancedSettingsButton.TabIndex = 4;
            this.AdvancedSettingsButton.Text = "Advanced Setup...";
            this.AdvancedSettingsButton.UseCompatibleTextRendering = true;
            this.AdvancedSettingsButton.UseVisualStyleBackColor = true;
            this.AdvancedSettingsButton.Click += this.AdvancedSettingsButton_Click;
            // 
            // FaxProperties
            // 
            this.AcceptButton = this.MyOKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.MyCancelButton;
            this.ClientSize = new System.Drawing.Size(574, 479);
            this.Controls.Add(this.MyCancelButton);
            this.Controls.Add(this.AdvancedSettingsButton);
            this.Controls.Add(this.ConfigTabControl);
            this.Controls.Add(this.MyOKButton);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FaxProperties";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Properties";
            this.ConfigTabControl.ResumeLayout(false);
            this.SETUP_TAB.ResumeLayout(false);
            this.SETUP_TAB.PerformLayout();
            this.LICENSE_TAB.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Reloads the configurations first, so the controls start from stored settings. Only in
        /// IPFax mode is the SMTP control created and placed on the Setup tab; in any other mode
        /// client_uc stays null.
        /// </summary>
        public FaxProperties()
        {
            InitializeComponent();

            Program.load_configs(true);

            if (Program.setup_mode == SETUP_MODE.IPFax )
            {
                client_uc = new SmtpClientUserControl();
                client_uc.Name = "client_uc";
                common_UserControl_init(client_uc);
                client_uc.TabIndex = 0;
                // Gives the control a way to call change_status, which enables or disables Save
                // and the test link.
                client_uc.in_stat = this;
                client_uc.copy_from_storage();
            }

            show_license_key(Program.drivers_cfg.license_key);
            LicenseDialog.set_license_key_tb_width(LicenseTextBox);
        }

        /// <summary>
        /// Puts the key in the text box and passes it through Program.convert_tiff, which fills the
        /// expiration date and lv. The label shows the expiration date when lv &gt; 0, and the
        /// invalid-license text when lv is 0 and the key differs from the stored one; otherwise the
        /// label is blank.
        /// </summary>
        private void show_license_key(string key)
        {
            DateTime exp = DateTime.MinValue;
            StringBuilder sb = new StringBuilder(LicenseTextBox.Text = key);
            UInt32 lv = 0;
            string rs = string.Empty;
            if (Program.convert_tiff(sb, ref exp, ref lv ))
            {
                if ( lv > 0 )
                {
                    rs = string.Format(Program.strings[FaxConnectorForExchangeUM_Strings.EXPIRATION_DATE_IS], exp.ToLongDateString());
                }
                else if ( key != Program.drivers_cfg.license_key )
                {
                    rs = Program.strings[FaxConnectorForExchangeUM_Strings.INVALID_FaxConnector_LICENSE];
                }
            }
            LicenseInfoLabel.Text = rs;
        }

        /// <summary>
        /// Gives every setup control the same font, position and size inside the Setup tab.
        /// </summary>
        void common_UserControl_init(UserControl uc)
        {
            uc.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            uc.Location = new System.Drawing.Point(20, 6);
            uc.Margin = new System.Windows.Forms.Padding(0);
            uc.Size = new System.Drawing.Size(528, 402);
            uc.TabIndex = 0;
            this.SETUP_TAB.Controls.Add(uc);

        }

        /// <summary>
        /// The first time, the Advanced dialog edits a fresh XmlDocument copy of drivers_cfg, so
        /// the live configuration stays untouched. Later openings reuse the last accepted result,
        /// so edits build up until Save.
        /// </summary>
        private void AdvancedSettingsButton_Click(object sender, EventArgs e)
        {
            FaxHardwareAdvanced ah = new FaxHardwareAdvanced(TalriVia.Properties.Resources.FaxMachine);
            // Passes only the last path segment of the HKLM root.
            ah.registry_root_name = System.IO.Path.GetFileName(Program.drivers_cfg.HKLM_reg_root);
            if ( advanced_settings_xml == null)
            {
                ah.registry_config_input = new XmlDocument();
                ah.registry_config_input.LoadXml(Program.drivers_cfg.OuterXml);
            }
            else
            {
                ah.registry_config_input = advanced_settings_xml;
            }
            if (DialogResult.OK == ah.ShowDialog())
            {
                this.advanced_settings_xml = ah.casFaxSetup.RegistryConfig;
                DRIVERS_CONFIG c = new DRIVERS_CONFIG();
                c.LoadXml(advanced_settings_xml.OuterXml);
            }
        }

        /// <summary>
        /// Disables the buttons while UnloadReload runs, and closes the form only if the dialog
        /// ends with a positive action_index. On an error UnloadReload sets action_index to -1, so
        /// this dialog stays open. The finally block restores the buttons and the cursor even if
        /// something throws.
        /// </summary>
        private void MyOKButton_Click(object sender, EventArgs e)
        {
            try
            {
                AdvancedSettingsButton.Enabled =
                MyCancelButton.Enabled =
                MyOKButton.Enabled = false;
                UnloadReload.CALLOUTS callouts;
                callouts.save_config = save_config_callback;
                using (UnloadReload ur = new UnloadReload(ref callouts,0))
                {
                    ur.ShowDialog(this);
                    if (ur.action_index > 0)
                    {
                        this.Close();
                    }
                }
            }
            finally
            {
                Application.UseWaitCursor = false;
                AdvancedSettingsButton.Enabled =
                MyCancelButton.Enabled =
                MyOKButton.Enabled = true;
            }
        }

        /// <summary>
        /// UnloadReload calls this twice: with true it only returns the prompt shown while saving,
        /// and with false it applies the pending changes and returns null. The license key is set
        /// after LoadXml, so the advanced XML's older key does not overwrite a new one.
        /// </summary>
        private string save_config_callback(bool get_prompt)
        {
            if (get_prompt)
            {
                return "Saving Configuration";
            }
            if (advanced_settings_xml != null)
            {
                Program.drivers_cfg.LoadXml(advanced_settings_xml.OuterXml);
            }
            if (Program.setup_mode ==  SETUP_MODE.IPFax)
            {
                client_uc.copy_to_storage();
            }
            if ( new_license_key != null )
            {
                Program.drivers_cfg.license_key = new_license_key;
            }
            Program.save_configs(Program.SAVE_CONFIG_FLAGS.Drivers);
            return null;
        }

        /// <summary>
        /// The info label is hidden while the dialog is open. On OK the new key is kept as pending
        /// only if it differs from the stored key, so choosing the stored key again clears a
        /// pending change.
        /// </summary>
        private void ChangeLicenseButton_Click(object sender, EventArgs e)
        {
            LicenseInfoLabel.Visible = false;
            using (LicenseDialog ld = new LicenseDialog())
            {
                if (System.Windows.Forms.DialogResult.OK == ld.ShowDialog(this))
                {
                    show_license_key(LicenseTextBox.Text = ld.license_key);
                    new_license_key = (Program.drivers_cfg.license_key != ld.license_key)
                        ? ld.license_key : null;
                }
            }
            LicenseInfoLabel.Visible = true;
        }
        /// <summary>
        /// Save and the test link are enabled or disabled together, according to whether the SMTP
        /// control's input is valid.
        /// </summary>
        void INPUT_STATUS.change_status(bool is_ok)
        {
            TestMessageLinkLabel.Enabled = MyOKButton.Enabled = is_ok;
        }

        private void TestMessageLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Disabling the link first blocks repeated clicks, and DoEvents repaints it as
            // disabled before the send blocks the UI thread.
            TestMessageLinkLabel.Enabled = false;
            Application.DoEvents();
            // client_uc exists only in IPFax mode; without it there is nothing to send with.
            if (client_uc != null && client_uc.send_test_message())
            {
                MessageBox.Show(this, "The message was submitted successfully.\r\n\r\nPlease verify that the message was delivered.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            TestMessageLinkLabel.Enabled = true;
            TestMessageLinkLabel.Focus();
        }

        private void TestMessageLinkLabel_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Space)
            {
                // The click handler ignores its arguments, so passing nulls is enough.
                TestMessageLinkLabel_LinkClicked(null, null);
            }
        }

    }
    /// <summary>
    /// Step dialog that uses itself as its GetNextAction source. Each call takes a step index, does
    /// that step's work and returns the next message; null ends the sequence. Step 0 returns the
    /// stopping message, 1 stops the service, 2 saves through the callback, and 3 starts the
    /// service and waits up to 30 seconds for the loader.
    /// </summary>
    class UnloadReload : ActionDialog, ActionDialog.GetNextAction
    {
        public struct CALLOUTS
        {
            public SAVE_CONFIG_DELEGATE save_config;
        }
        /// <summary>
        /// With true, returns the prompt text; with false, performs the save, and the return value
        /// is ignored.
        /// </summary>
        public delegate string SAVE_CONFIG_DELEGATE(bool get_prompt);

        public UnloadReload(ref CALLOUTS callouts, int skip_action_steps_ahead) : base(null, skip_action_steps_ahead)
	    {
            this.callouts = callouts;
            umfu = Program.umfu;
            this.getNextAction = this;
            this.StartPosition = FormStartPosition.CenterParent;
  	    }

        string GetNextAction.get_next_message(int action_index)
        {
            string s = null;
            try
            {
                switch (action_index)
                {
                    case 0: // initial message
                        s = Program.strings[FaxConnectorForExchangeUM_Strings.STOPPING_SERVICE];
                        break;
                    case 1:    // stop service
                        {
                            Exception e;
                            // stop_service returns its failure as an Exception instead of
                            // throwing; rethrowing it sends it to the shared error handler below.
                            if (null != (e = umfu.stop_service(Program.get_service_name(), 45)))
                            {
                                throw e;
                            }
                            s = callouts.save_config(true); // get prompt
                        }
                        break;
                    case 2:    // save cfg
                        {
                            callouts.save_config(false); // save it
                            s = Program.strings[FaxConnectorForExchangeUM_Strings.STARTING_SERVICE];
                        }
                        break;
                    case 3:    // start service
                        {
                            Exception e;
                            if (null != (e = umfu.start_service(Program.get_service_name(), 45)))
                            {
                                throw e;
                            }
                            LDR_UTIL.wait_for_load(30);
                            s = null;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // Any step failure shows the message, ends the sequence by returning null, and
                // sets action_index to -1 so the caller does not close its form.
                Program.show_error(this, "An error has occurred:\r\n\r\n" + e.Message);
                s = null;
                this.action_index = -1;
            }
            return s;
        }
        private CALLOUTS callouts;
        /// <summary>
        /// Taken from Program.umfu when the dialog is constructed.
        /// </summary>
        private UM_FAX_UTILS umfu;
    }


}
