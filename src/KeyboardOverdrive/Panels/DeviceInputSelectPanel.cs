/*
 * Lets the user pick an input device, a keyboard key and Shift, Alt or Ctrl modifiers. The key
 * list is built from the names of the Keys enumeration, minus the names IsHiddenKey rejects.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace KeyboardOverdrive.Panels {
    public class DeviceInputSelectPanel : UserControl {

        private IContainer components;
        private GroupBox groupBoxDeviceSelect;
        private ComboBox comboBoxDeviceSelect;
        private GroupBox groupBoxButtonSelect;
        private ComboBox comboBoxButtonSelect;
        private GroupBox groupBox1;
        private CheckBox checkBox3;
        private CheckBox checkBox2;
        private CheckBox checkBox1;

        public DeviceInputSelectPanel() {
            // Must run first, because LoadKeysboardKeys fills comboBoxButtonSelect, which
            // InitializeComponent creates.
            InitializeComponent();
            this.LoadKeysboardKeys();
        }

        private void comboBoxDeviceSelect_SelectedValueChanged(object sender, EventArgs e) {
            if(comboBoxDeviceSelect.SelectedText.Equals("Keyboard")) {
            } else if(comboBoxDeviceSelect.SelectedText.Equals("Mouse")) {
            } else if(comboBoxDeviceSelect.SelectedText.Equals("GameController1")) {
            }
        }

        /// <summary>
        /// Hides a name whose prefix or suffix marks a mode, IME, browser, launch, media or volume
        /// key, or that equals a blacklist entry; for example "VolumeUp" and "IMEConvert" are
        /// hidden, while "A" and "F1" are kept.
        /// </summary>
        private bool IsHiddenKey(string keyName) {
            if(keyName.EndsWith("Mode")) {
                return true;
            }
            if(keyName.StartsWith("IME")) {
                return true;
            }
            if(keyName.StartsWith("Browser")) {
                return true;
            }
            if(keyName.StartsWith("Launch")) {
                return true;
            }
            if(keyName.StartsWith("Media")) {
                return true;
            }
            if(keyName.StartsWith("Volume")) {
                return true;
            }
            // Matched with case-sensitive Equals on whole names, so "Capital" is hidden but its
            // alias "CapsLock" still appears.
            string[] blackList = {"None", "Cancel", "Modifiers", "LButton", "RButton", "MButton", "XButton1", "XButton2",
                                    "Menu", "Pause", "Clear", "Apps", "Attn", "Control", "Alt", "Shift", "Capital", "Crsel", "EraseEof", "Exsel", 
                                    "Execute", "Linefeed", "LMenu", "NoName", "Pa1", "Packet", "Play", "Prior", "Print", "ProcessKey", "Select",
                                    "SelectMedia", "Separator", "Sleep", "Zoom"};
            foreach(string key in blackList) {
            if(keyName.Equals(key)) {
                return true;
            }
            }
            return false;
        }

        /// <summary>
        /// Loads all valid keyboard entry types
        /// </summary>
        private void LoadKeysboardKeys() {
            // Clearing first keeps a second call from adding every key twice.
            comboBoxButtonSelect.Items.Clear();

            string[] keys = Enum.GetNames(typeof(Keys));

            foreach(string key in keys) {
                if(!IsHiddenKey(key)) {
                    comboBoxButtonSelect.Items.Add(key);
                }
            }
        }

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; the device combo starts by showing "Keyboard", and the key combo has
        /// Sorted set, so keys appear alphabetically rather than in enum order.
        /// </summary>
        private void InitializeComponent() {
            this.groupBoxDeviceSelect = new GroupBox();
            this.comboBoxDeviceSelect = new ComboBox();
            this.groupBoxButtonSelect = new GroupBox();
            this.comboBoxButtonSelect = new ComboBox();
            this.groupBox1 = new GroupBox();
            this.checkBox3 = new CheckBox();
            this.checkBox2 = new CheckBox();
            this.checkBox1 = new CheckBox();
            this.groupBoxDeviceSelect.SuspendLayout();
            this.groupBoxButtonSelect.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxDeviceSelect
            // 
            this.groupBoxDeviceSelect.Controls.Add(this.comboBoxDeviceSelect);
            this.groupBoxDeviceSelect.Location = new Point(15, 13);
            this.groupBoxDeviceSelect.Name = "groupBoxDeviceSelect";
            this.groupBoxDeviceSelect.Size = new Size(136, 55);
            this.groupBoxDeviceSelect.TabIndex = 0;
            this.groupBoxDeviceSelect.TabStop = false;
            this.groupBoxDeviceSelect.Text = "Device";
            // 
            // comboBoxDeviceSelect
            // 
            this.comboBoxDeviceSelect.FormattingEnabled = true;
            this.comboBoxDeviceSelect.Items.AddRange(new object[] {
            "Keyboard",
            "Mouse",
            "GameController1"});
            this.comboBoxDeviceSelect.Location = new Point(16, 19);
            this.comboBoxDeviceSelect.Name = "comboBoxDeviceSelect";
            this.comboBoxDeviceSelect.Size = new Size(105, 21);
            this.comboBoxDeviceSelect.TabIndex = 0;
            this.comboBoxDeviceSelect.Text = "Keyboard";
            this.comboBoxDeviceSelect.SelectedValueChanged += new EventHandler(this.comboBoxDeviceSelect_SelectedValueChanged);
            // 
            // groupBoxButtonSelect
            // 
            this.groupBoxButtonSelect.Controls.Add(this.comboBoxButtonSelect);
            this.groupBoxButtonSelect.Location = new Point(157, 13);
            this.groupBoxButtonSelect.Name = "groupBoxButtonSelect";
            this.groupBoxButtonSelect.Size = new Size(148, 55);
            this.groupBoxButtonSelect.TabIndex = 1;
            this.groupBoxButtonSelect.TabStop = false;
            this.groupBoxButtonSelect.Text = "Key";
            // 
            // comboBoxButtonSelect
            // 
            this.comboBoxButtonSelect.FormattingEnabled = true;
            this.comboBoxButtonSelect.Location = new Point(16, 19);
            this.comboBoxButtonSelect.Name = "comboBoxButtonSelect";
            this.comboBoxButtonSelect.Size = new Size(118, 21);
            this.comboBoxButtonSelect.Sorted = true;
            this.comboBoxButtonSelect.TabIndex = 0;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBox3);
            this.groupBox1.Controls.Add(this.checkBox2);
            this.groupBox1.Controls.Add(this.checkBox1);
            this.groupBox1.Location = new Point(311, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(148, 55);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Keyboard Modifiers";
            // 
            // checkBox3
            // 
            this.checkBox3.AutoSize = true;
            this.checkBox3.Location = new Point(101, 22);
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.Size = new Size(41, 17);
            this.checkBox3.TabIndex = 2;
            this.checkBox3.Text = "Ctrl";
            this.checkBox3.UseVisualStyleBackColor = true;
            // 
            // checkBox2
            // 
            this.checkBox2.AutoSize = true;
            this.checkBox2.Location = new Point(55, 22);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new Size(38, 17);
            this.checkBox2.TabIndex = 1;
            this.checkBox2.Text = "Alt";
            this.checkBox2.UseVisualStyleBackColor = true;
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new Point(6, 22);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new Size(47, 17);
            this.checkBox1.TabIndex = 0;
            this.checkBox1.Text = "Shift";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // DeviceInputSelectPanel
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBoxButtonSelect);
            this.Controls.Add(this.groupBoxDeviceSelect);
            this.Name = "DigitalSelectPanel";
            this.Size = new Size(473, 81);
            this.groupBoxDeviceSelect.ResumeLayout(false);
            this.groupBoxButtonSelect.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
