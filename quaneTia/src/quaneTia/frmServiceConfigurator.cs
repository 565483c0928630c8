/*
 * Shows a WinForms editor for one JSON settings file and writes the edits back to that file. The
 * constructor stacks every control in one scrolling column, with the fields for each CRM and for
 * the CallerIDBox phone system in their own sub-panels, and then calls LoadSettings. LoadSettings
 * reads the file into root and copies root into the boxes. ShowChoiceFields hides the sub-panels
 * that don't match the two drop-down choices. SaveSettings copies every box back into that same
 * root and serializes it. Values in the file survive a save only as far as Settings.Root has
 * properties for them.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Windows.Forms;
using frmServiceConfigurator;

namespace quaneTia {
    /// <summary>
    /// Edits the service's settings file: the broker, global, CRM and phone-system sections.
    /// </summary>
    class frmServiceConfigurator : Form {
        /// <summary>
        /// The same path is read by LoadSettings and overwritten by SaveSettings.
        /// </summary>
        private readonly string path;
        /// <summary>
        /// Loaded once and then edited in place. SaveSettings dereferences every section, so it
        /// relies on LoadSettings having run first and having replaced any null section; the
        /// constructor makes that call.
        /// </summary>
        private Settings.Root root;
        /// <summary>
        /// With WrapContents off, the controls stay in one column, and AutoScroll adds a scroll bar
        /// when they are taller than the form.
        /// </summary>
        private readonly FlowLayoutPanel layout = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
        private readonly TextBox txtServer, txtUsername, txtPassword, txtClientId, txtSyncIntervalMinutes, txtLocation;
        private readonly TextBox txtAVIMarkPath, txtImpromedDatabase, txtImpromedServer, txtImpromedUsername, txtImpromedPassword;
        private readonly TextBox txtListeningIP, txtListeningPort;
        /// <summary>
        /// DropDownList allows only the listed enum names, so SelectedItem is one of those strings
        /// or null.
        /// </summary>
        private readonly ComboBox cboCRM = new ComboBox { Name = "CRM", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox cboPhoneSystem = new ComboBox { Name = "PhoneSystem", DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// Each panel is filled with the fields of one choice and shown or hidden as a whole by
        /// ShowChoiceFields.
        /// </summary>
        private readonly FlowLayoutPanel pnlAVIMark, pnlImpromed, pnlCallerIDBox;
        private readonly Label lblStatus = new Label { AutoSize = true, Visible = false };

        public frmServiceConfigurator(string path) {
            this.path = path;
            Text = "Service Configurator";
            Width = 360;
            Height = 720;
            Controls.Add(layout);

            txtServer = AddField(layout, "MQTTServer", "MQTT Server");
            txtUsername = AddField(layout, "MQTTUsername", "MQTT Username");
            txtPassword = AddField(layout, "MQTTPassword", "MQTT Password");
            txtPassword.UseSystemPasswordChar = true;
            txtClientId = AddField(layout, "ClientId", "Client Id");
            txtSyncIntervalMinutes = AddField(layout, "SyncIntervalMinutes", "Sync Interval (minutes)");
            txtLocation = AddField(layout, "Location", "Location");

            layout.Controls.Add(new Label { Text = "CRM", AutoSize = true });
            // The items are enum names stored as strings, which is why SelectedItem is cast to
            // string and compared with nameof values everywhere else.
            cboCRM.Items.AddRange(Enum.GetNames(typeof(ConfiguratorHelper.CRM)));
            layout.Controls.Add(cboCRM);
            pnlAVIMark = AddPanel();
            txtAVIMarkPath = AddField(pnlAVIMark, "AVIMarkPath", "AVIMark Path");
            pnlImpromed = AddPanel();
            txtImpromedDatabase = AddField(pnlImpromed, "ImpromedDatabase", "Impromed Database");
            txtImpromedServer = AddField(pnlImpromed, "ImpromedServer", "Impromed Server");
            txtImpromedUsername = AddField(pnlImpromed, "ImpromedUsername", "Impromed Username");
            txtImpromedPassword = AddField(pnlImpromed, "ImpromedPassword", "Impromed Password");
            txtImpromedPassword.UseSystemPasswordChar = true;

            layout.Controls.Add(new Label { Text = "Phone System", AutoSize = true });
            cboPhoneSystem.Items.AddRange(Enum.GetNames(typeof(ConfiguratorHelper.PhoneSystem)));
            layout.Controls.Add(cboPhoneSystem);
            pnlCallerIDBox = AddPanel();
            txtListeningIP = AddField(pnlCallerIDBox, "ListeningIP", "Listening IP");
            txtListeningPort = AddField(pnlCallerIDBox, "ListeningPort", "Listening Port");

            var btnSave = new Button { Text = "Save" };
            btnSave.Click += (sender, e) => SaveSettings();
            layout.Controls.Add(btnSave);
            layout.Controls.Add(lblStatus);

            // The handlers are attached before LoadSettings, so setting SelectedItem there already
            // refreshes the panels. The explicit ShowChoiceFields call at the end of LoadSettings
            // covers a load where the index doesn't change.
            cboCRM.SelectedIndexChanged += (sender, e) => ShowChoiceFields();
            cboPhoneSystem.SelectedIndexChanged += (sender, e) => ShowChoiceFields();
            LoadSettings();
        }

        /// <summary>
        /// The parent flows top-down, so the label sits directly above its box. Only the box is
        /// returned for the caller to keep; the label isn't kept.
        /// </summary>
        private static TextBox AddField(Control parent, string name, string text) {
            var box = new TextBox { Name = name, Width = 300 };
            parent.Controls.Add(new Label { Text = text, AutoSize = true });
            parent.Controls.Add(box);
            return box;
        }

        /// <summary>
        /// The panel is appended to layout at the moment of the call, so call order sets its
        /// position. That is why each panel is made right after the controls it belongs under.
        /// </summary>
        private FlowLayoutPanel AddPanel() {
            var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true };
            layout.Controls.Add(panel);
            return panel;
        }

        /// <summary>
        /// Reads the settings file into the fields; a missing file, or a missing section, starts
        /// empty.
        /// </summary>
        internal void LoadSettings() {
            // A file that isn't valid JSON for Settings.Root makes Deserialize throw
            // JsonException, which reaches the constructor uncaught.
            root = File.Exists(path) ? JsonSerializer.Deserialize<Settings.Root>(File.ReadAllText(path)) : new Settings.Root();
            // Replacing every missing section here is what lets the assignments below and all of
            // SaveSettings run without null checks.
            if (root.MQTT == null) root.MQTT = new Settings.MQTTConfig();
            if (root.Global == null) root.Global = new Settings.GlobalConfig();
            if (root.CRMSettings == null) root.CRMSettings = new Settings.CRMSettings();
            if (root.CRMSettings.AVIMark == null) root.CRMSettings.AVIMark = new Settings.AVIMark();
            if (root.CRMSettings.Impromed == null) root.CRMSettings.Impromed = new Settings.Impromed();
            if (root.PhoneSettings == null) root.PhoneSettings = new Settings.PhoneSettings();
            if (root.PhoneSettings.CallerIDBox == null) root.PhoneSettings.CallerIDBox = new Settings.CallerIdBox();

            // A null setting assigned to Text shows as an empty box. After a save, it is written
            // back as an empty string rather than null.
            txtServer.Text = root.MQTT.Server;
            txtUsername.Text = root.MQTT.Username;
            txtPassword.Text = root.MQTT.Password;
            txtClientId.Text = root.Global.ClientId;
            txtSyncIntervalMinutes.Text = root.Global.SyncIntervalMinutes;
            txtLocation.Text = root.Global.Location;
            // Enum.TryParse is case-sensitive here. For example, "Impromed" selects Impromed,
            // while "impromed", an unknown name or null selects None. A numeric string such as "1"
            // also parses, to the member with that value.
            cboCRM.SelectedItem = Enum.TryParse(root.CRMSettings.CRM, out ConfiguratorHelper.CRM crm) ? crm.ToString() : nameof(ConfiguratorHelper.CRM.None);
            txtAVIMarkPath.Text = root.CRMSettings.AVIMark.Path;
            txtImpromedDatabase.Text = root.CRMSettings.Impromed.Database;
            txtImpromedServer.Text = root.CRMSettings.Impromed.Server;
            txtImpromedUsername.Text = root.CRMSettings.Impromed.Username;
            txtImpromedPassword.Text = root.CRMSettings.Impromed.Password;
            cboPhoneSystem.SelectedItem = Enum.TryParse(root.PhoneSettings.PhoneSystem, out ConfiguratorHelper.PhoneSystem phoneSystem) ? phoneSystem.ToString() : nameof(ConfiguratorHelper.PhoneSystem.None);
            txtListeningIP.Text = root.PhoneSettings.CallerIDBox.ListeningIP;
            txtListeningPort.Text = root.PhoneSettings.CallerIDBox.ListeningPort;
            ShowChoiceFields();
        }

        /// <summary>
        /// Shows only the fields of the chosen CRM and phone system.
        /// </summary>
        private void ShowChoiceFields() {
            // When nothing is selected, the cast gives null, which matches no name, so the panel
            // is hidden.
            pnlAVIMark.Visible = (string)cboCRM.SelectedItem == nameof(ConfiguratorHelper.CRM.AVIMark);
            pnlImpromed.Visible = (string)cboCRM.SelectedItem == nameof(ConfiguratorHelper.CRM.Impromed);
            pnlCallerIDBox.Visible = (string)cboPhoneSystem.SelectedItem == nameof(ConfiguratorHelper.PhoneSystem.CallerIDBox);
        }

        /// <summary>
        /// Every field is saved, including those on hidden panels. Switching CRM therefore keeps
        /// the other CRM's values in the file.
        /// </summary>
        internal void SaveSettings() {
            root.MQTT.Server = txtServer.Text;
            root.MQTT.Username = txtUsername.Text;
            root.MQTT.Password = txtPassword.Text;
            root.Global.ClientId = txtClientId.Text;
            root.Global.SyncIntervalMinutes = txtSyncIntervalMinutes.Text;
            root.Global.Location = txtLocation.Text;
            // The enum name stored here is the same text that LoadSettings parses back.
            root.CRMSettings.CRM = (string)cboCRM.SelectedItem;
            root.CRMSettings.AVIMark.Path = txtAVIMarkPath.Text;
            root.CRMSettings.Impromed.Database = txtImpromedDatabase.Text;
            root.CRMSettings.Impromed.Server = txtImpromedServer.Text;
            root.CRMSettings.Impromed.Username = txtImpromedUsername.Text;
            root.CRMSettings.Impromed.Password = txtImpromedPassword.Text;
            root.PhoneSettings.PhoneSystem = (string)cboPhoneSystem.SelectedItem;
            root.PhoneSettings.CallerIDBox.ListeningIP = txtListeningIP.Text;
            root.PhoneSettings.CallerIDBox.ListeningPort = txtListeningPort.Text;
            // Only IO and access errors are caught and shown on the status label. Any other
            // exception from serializing or writing propagates to the click handler.
            try {
                File.WriteAllText(path, JsonSerializer.Serialize(root, new JsonSerializerOptions { WriteIndented = true }));
                lblStatus.SetLabel(true, "Saved to " + path);
            } catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) {
                lblStatus.SetLabel(true, "Could not save: " + ex.Message);
            }
        }
    }
}
