/*
 * Drives the licensing tool's Form1 as a user would, by setting its private controls and invoking
 * its private click handlers through Support's reflection helpers. It then checks labels, recorded
 * server requests, licence files on disk and saved settings. Start shows each form before any
 * control is read, since showing raises its Load event. Tests that touch the registry, the licence
 * folders or Settings.xml clear or preserve them first, because the other suites share that state.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlveZo;
using Xunit;
using static Tests.Support;

namespace Tests
{
    /// <summary>The licensing tool's window, driven through its own handlers; needs a display.</summary>
    public class LicensingToolTests
    {
        static Form1 Start()
        {
            Form1 form = new Form1();
            form.Show();
            return form;
        }

        /// <summary>
        /// The window title, the four tab captions in order, the icon and the picture must all be
        /// set once the form is shown.
        /// </summary>
        [Fact]
        public void StartOpensTheWindowWithItsFourTabs()
        {
            using (Form1 form = Start())
            {
                Assert.Equal("SimTecc Licensing Tool", form.Text);
                Assert.Equal(new[] { "License information", "Request new license", "Register new license", "Floating license" },
                    Field<TabControl>(form, "tabControl1").TabPages.Cast<TabPage>().Select(page => page.Text));
                Assert.NotNull(form.Icon);
                Assert.NotNull(Field<PictureBox>(form, "pictureBox1").Image);
            }
        }

        [Fact]
        public void LicenseInformationShowsTheRegisteredFileAndItsState()
        {
            // With no registered file and none checked out the label says so; after a file is
            // registered, the refresh handler must pick it up without restarting the form.
            ClearLicenses();
            using (Form1 form = Start())
            {
                Assert.Equal("No License file found.", Field<Label>(form, "label_CurLicenseInfo").Text);

                // The licence names this computer but carries no signature, so the state shown is
                // the missing-signature message.
                string file = WriteTemp(License(SystemInformation.ComputerName));
                new cAlveZoSigXML().SaveLicenseFilenameToRegistry(file);
                Call(form, "button_refreshCurLicInfo_Click", null, EventArgs.Empty);

                Assert.Equal("File " + file + Environment.NewLine + "License contains no signature! Please request a new license.",
                    Field<Label>(form, "label_CurLicenseInfo").Text);
            }
            ClearLicenses();
        }

        /// <summary>
        /// LinkArea must cover exactly the configured request address, so the clickable part of the
        /// label is that address and nothing around it.
        /// </summary>
        [Fact]
        public void EmailLinkCoversTheLicenseRequestAddress()
        {
            using (Form1 form = Start())
            {
                LinkLabel link = Field<LinkLabel>(form, "linkLabel1");
                Assert.Equal(new cAlveZoSigXML().LicenseRequestEmail, link.Text.Substring(link.LinkArea.Start, link.LinkArea.Length));
            }
        }

        /// <summary>
        /// A floating check-out sends one request, writes no licence when the reply does not
        /// decrypt, and stores server and port for the next cAlveZoSigXML.
        /// </summary>
        [Fact]
        public void FloatingCheckOutSendsTheRequestKeepsServerAndPortAndLeavesNoLicense()
        {
            ClearLicenses();
            KeepSettings(() =>
            {
                File.Delete(SettingsFile);
                RecordingServer server = RecordingServer.Start();
                using (Form1 form = Start())
                {
                    Field<TextBox>(form, "textBoxLicServIP").Text = "127.0.0.1";
                    Field<TextBox>(form, "textBoxPort").Text = RecordingPort.ToString();
                    // A duration of 3 days gives a date of today plus 2, the first day counting as
                    // one.
                    Field<NumericUpDown>(form, "numericUpDownFloatingDuration").Value = 3;
                    Field<ComboBox>(form, "comboBoxFloatingType").Text = "User";
                    Call(form, "button_getLicense_Click", null, EventArgs.Empty);

                    // Assert.Single fails if the handler retried or sent nothing; field 0 is the
                    // computer name.
                    string[] request = Assert.Single(server.Requests).Split('|');
                    Assert.Equal(SystemInformation.ComputerName, request[0]);
                    Assert.Equal(DateTime.Now.AddDays(2).ToString("yyyy-MM-dd"), request[4]);
                    Assert.Equal("User", request[6]);
                    Assert.False(File.Exists(Path.Combine(AppData, "maximatecc", "license.xml")));
                    // A new object reads the server and port back from the saved settings, which
                    // shows the handler persisted them and did not merely use them.
                    cAlveZoSigXML stored = new cAlveZoSigXML();
                    Assert.Equal("127.0.0.1", stored.LicenseServer);
                    Assert.Equal(RecordingPort, stored.LicenserServerPort);
                }
            });
        }

        /// <summary>
        /// Check-in against the refusing server still deletes the checked-out licence file and
        /// leaves the state label saying no valid licence is loaded.
        /// </summary>
        [Fact]
        public void CheckInRemovesTheCheckedOutLicense()
        {
            StartStandIn();
            string checkedOut = Path.Combine(AppData, "maximatecc", "license.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(checkedOut));
            File.WriteAllText(checkedOut, License(SystemInformation.ComputerName));
            using (Form1 form = Start())
            {
                Field<TextBox>(form, "textBoxLicServIP").Text = "127.0.0.1";
                Field<TextBox>(form, "textBoxPort").Text = StandInPort.ToString();
                Call(form, "buttonCheckInFloating_Click", null, EventArgs.Empty);

                Assert.False(File.Exists(checkedOut));
                Assert.Equal("No valid license file loaded.", Field<Label>(form, "label_LicenseState").Text);
            }
        }

        /// <summary>
        /// Closing the window saves the floating settings, the auto check-out type included, and
        /// the next window restores them; KeepSettings undoes the write afterwards.
        /// </summary>
        [Fact]
        public void ClosingKeepsTheFloatingSettingsForTheNextStart()
        {
            KeepSettings(() =>
            {
                using (Form1 form = Start())
                {
                    Field<TextBox>(form, "textBoxLicServIP").Text = "licenses.example.com";
                    Field<TextBox>(form, "textBoxPort").Text = "6060";
                    Field<NumericUpDown>(form, "numericUpDownFloatingDuration").Value = 4;
                    Field<ComboBox>(form, "comboBoxAutoCheckOutFloatingType").SelectedItem = "User";
                    form.Close();
                }
                using (Form1 form = Start())
                {
                    Assert.Equal("licenses.example.com", Field<TextBox>(form, "textBoxLicServIP").Text);
                    Assert.Equal("6060", Field<TextBox>(form, "textBoxPort").Text);
                    Assert.Equal(4, Field<NumericUpDown>(form, "numericUpDownFloatingDuration").Value);
                    Assert.Equal("User", Field<ComboBox>(form, "comboBoxAutoCheckOutFloatingType").Text);
                }
            });
        }
    }
}
