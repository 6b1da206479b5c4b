/*
 * Shows a label and a drop-down list of document definitions, one for each XML file in the folder
 * passed by PlugInMain. Each item pairs a file's name without extension with its full path.
 * Choosing an item, either by the user or through SelectName or SelectValue, runs the change
 * handler, which hands it to PlugInMain.SelectSettings. The label text is set only when PlugInMain
 * forwards a language change.
 */
namespace ScanToPDF.Plugin.DocumentTypeSelector {
  using System;
  using System.Drawing;
  using System.IO;
  using System.Resources;
  using System.Windows.Forms;
  using Origami.Core;
  using Origami.Core.Trace;

  public class SettingsFrame : UserControl {
    private System.Windows.Forms.ComboBox settingsComboBox;
    private System.Windows.Forms.Label labelsettings;
    internal PlugInMain plugInMain = null;

    /// <summary>
    /// The list is filled here with nothing selected; PlugInMain.Load picks the entry afterwards.
    /// </summary>
    public SettingsFrame(PlugInMain plugInMain, string xmlSettingsFileFolder) {
      this.plugInMain = plugInMain;
      InitializeComponent();
      LoadDefinitionList(xmlSettingsFileFolder, false);
    }

    /// <summary>
    /// The combo box is added before the label so that docking lays out the left-docked label first
    /// and the filling combo box takes the remaining width.
    /// </summary>
    private void InitializeComponent() {
      this.labelsettings = new System.Windows.Forms.Label();
      this.settingsComboBox = new System.Windows.Forms.ComboBox();
      this.SuspendLayout();
      //
      // labelsettings
      //
      this.labelsettings.Dock = System.Windows.Forms.DockStyle.Left;
      this.labelsettings.Location = new System.Drawing.Point(0, 0);
      this.labelsettings.Name = "labelsettings";
      this.labelsettings.Size = new System.Drawing.Size(72, 24);
      this.labelsettings.TabIndex = 0;
      this.labelsettings.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      //
      // settingsComboBox
      //
      this.settingsComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this.settingsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.settingsComboBox.DropDownWidth = 296;
      this.settingsComboBox.Location = new System.Drawing.Point(72, 0);
      this.settingsComboBox.Name = "settingsComboBox";
      this.settingsComboBox.Size = new System.Drawing.Size(264, 23);
      this.settingsComboBox.TabIndex = 1;
      this.settingsComboBox.SelectedIndexChanged += new System.EventHandler(this.settingsComboBoxSelectedIndexChanged);
      //
      // SettingsFrame
      //
      this.Controls.Add(settingsComboBox);
      this.Controls.Add(labelsettings);
      this.Name = "SettingsFrame";
      this.Size = new System.Drawing.Size(336, 24);
      this.ResumeLayout(false);
    }

    internal void LoadLanguageDependentStuff(Language language) {
      try {
        // Any error leaves the label's previous text in place.
        this.labelsettings.Text = this.plugInMain.mainForm.ResourceString("Standard.DocumentName") + ":";
      } catch {
      }
    }

    #region Control Events

    private void CmdPropertiesButtonClick(object sender, System.EventArgs e) {
      this.plugInMain.ShowPlugInSettingsDialog(null);
    }

    #endregion Control Events

    private void settingsComboBoxSelectedIndexChanged(object sender, System.EventArgs e) {
      // SelectedItem is null when the index is -1; the cast passes that null to SelectSettings,
      // which ignores it.
      this.plugInMain.SelectSettings((NameValueCouple)((ComboBox)sender).SelectedItem);
    }

    private void LoadDefinitionList(string xmlSettingsFileFolder, bool selectFirst) {
      if (Directory.Exists(xmlSettingsFileFolder)) {
        string[] fileList = Directory.GetFiles(xmlSettingsFileFolder, "*.xml");
        // An empty or missing folder leaves any existing items in place.
        if (fileList.Length > 0) {
          this.settingsComboBox.BeginUpdate();
          this.settingsComboBox.Items.Clear();

          foreach (string xmlFilePath in fileList) {
            string fileName = Path.GetFileNameWithoutExtension(xmlFilePath);
            // Default.xml is listed only when it is the sole file: with Invoice.xml and
            // Default.xml the list shows Invoice alone, and with just Default.xml it shows
            // Default.
            if (fileName != "Default" || fileList.Length == 1) {
              this.settingsComboBox.Items.Add(new NameValueCouple(fileName, xmlFilePath));
            }
          }
          this.settingsComboBox.EndUpdate();
        }
      }
      if (selectFirst && this.settingsComboBox.Items.Count > 0) {
        this.settingsComboBox.SelectedIndex = 0;
      }
    }

    /// <summary>
    /// Matches against the full file path; i also counts null entries so it stays aligned with the
    /// list index, and no match leaves the selection as it was.
    /// </summary>
    internal void SelectValue(string value) {
      short i = 0;
      NameValueCouple cCouple;
      foreach (Object nvCouple in this.settingsComboBox.Items) {
        if (nvCouple != null) {
          cCouple = (NameValueCouple)nvCouple;
          if (((string)cCouple.Value) == value) {
            this.settingsComboBox.SelectedIndex = i;
            break;
          }
        }
        i++;
      }
    }

    /// <summary>
    /// Same scan as SelectValue but on the file name, compared case-sensitively.
    /// </summary>
    internal void SelectName(string name) {
      short i = 0;
      NameValueCouple cCouple;
      foreach (Object nvCouple in this.settingsComboBox.Items) {
        if (nvCouple != null) {
          cCouple = (NameValueCouple)nvCouple;
          if (cCouple.Name == name) {
            this.settingsComboBox.SelectedIndex = i;
            break;
          }
        }
        i++;
      }
    }
  }
}
