/*
 * Main MDI window of MilleFlow. The constructor reads command-line options into username,
 * password, menuDaAprire and titolo, reads the region code through LogicaComune and picks the
 * ILogicIDE for that region, which prepares its forms. The Load handler hands a Millewin DAO to
 * Utils.Init; Load runs before Shown, so this is done before WMain_Shown reads Globals. Shown runs
 * the login, copies the user and Millewin connection from Globals, checks prerequisites and then
 * fills the menus, optionally clicking items that match the /m pattern. Closing the form
 * disconnects the Millewin connection if one was obtained.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Eu.Dedalus.MilleCommons.Beans;
using Beans;
using System.Text.RegularExpressions;
using log4net.Config;
using log4net;

using Millennium.Millewin.Contract;
using MilleFlow.Utilita;
using System.ComponentModel;

namespace MilleFlow
{
    public class WMain : System.Windows.Forms.Form
    {
        #region Constructor

        public WMain()
        {
            log = LogManager.GetLogger(typeof(WMain));

            username = String.Empty;
            password = String.Empty;
            menuDaAprire = String.Empty;
            titolo = String.Empty;

            commandLineArgs = Environment.GetCommandLineArgs();

            // Index 0 is the program path, so it is also read through the switch. Every argument
            // is a two-character prefix with the value right after it, e.g. "/umario" sets
            // username to "mario"; a shorter argument matches no option. A repeated option keeps
            // the last value.
            if (commandLineArgs.Length > 1)
            {
                foreach (string s in commandLineArgs)
                {
                    switch (s.Substring(0, Math.Min(2, s.Length)))
                    {
                        case "/u":
                            username = s.Substring(2);
                            break;
                        case "/p":
                            password = s.Substring(2);
                            // The /p value goes through esa2string before it is stored, while /a
                            // stores its value unchanged; whichever of the two comes last wins.
                            password = Eu.Dedalus.MilleCommons.Beans.Beans.GenericExtensionMethods.esa2string(password);
                            break;
                        case "/a":
                            password = s.Substring(2);
                            break;

                        case "/m":
                            menuDaAprire = s.Substring(2);
                            break;

                        case "/t":
                            titolo = s.Substring(2);
                            break;
                    }
                }
            }

            InitializeComponent();


            // Runs after InitializeComponent, so the logger taken at the start of the constructor
            // is replaced if configuration succeeds.
            ConfiguraLog();

            // Only the codes CAM, PIE and TOS select a logic object; any other value leaves
            // logicIDE null, and WMain_Shown then reports an installation error and closes.
            regione = new LogicaComune().GetRegione();

            if (regione == "CAM")
            {
                logicIDE = new MilleFlow.Galvevia.GalveviaLogicIDE();


                logicIDE.PrepareForms(this);
            }
            else if (regione == "PIE")
            {
                logicIDE = new MilleFlow.Cyvinia.CyviniaLogicIDE();


                logicIDE.PrepareForms(this);
            }
            else if (regione == "TOS")
            {
                logicIDE = new MilleFlow.Tornerix.TornerixLogicIDE();


                logicIDE.PrepareForms(this);
            }
        }
        #endregion Constructor


        private void ConfiguraLog()
        {
            //Carico la configurazione di log4net
            string configFileName = "log4net.config";
            try
            {
                // The config file is looked for in a "bin" subfolder of the application base
                // directory; if it is missing, only the logger is fetched again and log4net stays
                // unconfigured.
                string configPath = Path.Combine(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "bin"), configFileName);
                if (File.Exists(configPath))
                {
                    log4net.Config.XmlConfigurator.Configure(new FileInfo(configPath));

                    log = log4net.LogManager.GetLogger(typeof(WMain));
                }
                else
                {
                    log = log4net.LogManager.GetLogger(typeof(WMain));
                }
            }
            catch
            {
            }
        }

        private bool EseguiLogin()
        {
            bool loginOk = false;

            // The dialog gets the command-line credentials, and only DialogResult.OK counts as a
            // successful login.
            using (Login wlogin = new Login(this.username, password))
            {
                wlogin.Owner = this;
                loginOk = wlogin.ShowDialog() == DialogResult.OK;
            }
            return loginOk;
        }

        private bool PuoChiudere(bool disconnetti, bool conferma)
        {
            // Returns true in every case, so WMain_FormClosing never cancels the close; when
            // disconnetti is set it first disconnects Millewin.
            if (disconnetti)
            {
                this.Disconnetti();
            }
            return true;
        }

        private void Disconnetti()
        {
            // millewin is only set after a successful login, so closing earlier disconnects
            // nothing.
            if (this.millewin != null)
            {
                this.millewin.Disconnetti();
            }
        }

        private void WMain_Load(object sender, EventArgs e)
        {
            DAO.Sylenor.Millewin mn = new DAO.Sylenor.Millewin();
            Utils.Init(mn);
        }

        private void WMain_Shown(object sender, System.EventArgs e)
        {
            // When Millewin is not installed, the form skips everything and closes at the end of
            // this handler.
            if (Globals.MillewinInstalled)
            {
                if (logicIDE == null)
                {
                    MessageBox.Show("Errore di installazione di MilleFlow");
                    this.Close();
                    return;
                }

                if (!EseguiLogin())
                {
                    this.Close();
                    return;
                }

                // These are kept for CaricaMenu, which passes them to Inizializza, and for
                // Disconnetti on close.
                user = Globals.User;
                millewin = Globals.Millewin;

                this.Text += " - Utente: " + user.Username + ".";

                string errore = logicIDE.CheckPrerequisiti(user);

                // A non-empty message keeps the Strumenti menu disabled and skips loading the
                // menus, so the user can only close the window.
                if (!String.IsNullOrEmpty(errore))
                {
                    this.mnuStrumenti.Enabled = false;
                    MessageBox.Show(errore, "Istat Cyvinia - MilleFlow", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    CaricaMenu();

                    if (!String.IsNullOrEmpty(titolo))
                    {
                        // The title replaces the whole caption, with underscores turned into
                        // spaces, e.g. "/tTest_Asl" with user "mario" gives "Test Asl - Utente:
                        // mario.".
                        this.Text = titolo.Replace('_', ' ');
                        this.Text += " - Utente: " + user.Username + ".";
                    }


                    if (!String.IsNullOrEmpty(menuDaAprire))
                    {
                        for (int i = 0; i < this.mnuStrumenti.MenuItems.Count; i++)
                        {
                            // menuDaAprire is used as a regular expression against each item's
                            // text, and every matching item is clicked, not only the first.
                            if (Regex.IsMatch(this.mnuStrumenti.MenuItems[i].Text, menuDaAprire))
                            {
                                this.mnuStrumenti.MenuItems[i].PerformClick();
                            }
                        }
                    }
                }


                stbLabel.Text = "";
                return;
            }
            this.Close();
        }

        private void WMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = !PuoChiudere(true, true);
        }


        private void CaricaMenu()
        {
            try
            {
                using (Splash splash = new Splash())
                {
                    // ShowDialog blocks until the splash closes, so the menus are filled only
                    // afterwards.
                    splash.ShowDialog();

                    this.mnuStrumenti.MenuItems.AddRange(logicIDE.PopulateMenuList());
                    MenuItem[] opzioni = logicIDE.PopulateOpzioniList();
                    // A null options list leaves the Opzioni menu hidden and disabled, as set in
                    // InitializeComponent.
                    if (opzioni != null)
                    {
                        mnuOpzioni.MenuItems.AddRange(opzioni);
                        this.mnuOpzioni.Visible = true;
                    }
                }


                this.mnuStrumenti.Enabled = true;
                if (this.mnuOpzioni.Visible)
                {
                    this.mnuOpzioni.Enabled = true;
                }
                // Called only after the menus are filled and enabled; any exception in this block
                // is logged and the menus stay as far as they got.
                logicIDE.Inizializza(user, millewin);
            }
            catch (Exception ex)
            {
                log.Error(this, ex);
            }
        }
        private void WMain_KeyDown(object sender, KeyEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WMain));
            this.sbrpStrip = new System.Windows.Forms.StatusStrip();
            this.stbLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.mainMenu = new System.Windows.Forms.MainMenu(components);
            this.mnuStrumenti = new System.Windows.Forms.MenuItem();
            this.mnuOpzioni = new System.Windows.Forms.MenuItem();
            this.sbrpStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // sbrpStrip
            // 
            this.sbrpStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.stbLabel});
            this.sbrpStrip.Location = new System.Drawing.Point(0, 540);
            this.sbrpStrip.Name = "SbrpStrip";
            this.sbrpStrip.Size = new System.Drawing.Size(784, 22);
            this.sbrpStrip.TabIndex = 1;
            // 
            // stbLabel
            // 
            this.stbLabel.Name = "stbLabel";
            this.stbLabel.Size = new System.Drawing.Size(769, 17);
            this.stbLabel.Spring = true;
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuStrumenti,
            this.mnuOpzioni});
            // 
            // mnuStrumenti
            // 
            this.mnuStrumenti.Enabled = false;
            this.mnuStrumenti.Index = 0;
            this.mnuStrumenti.MergeType = System.Windows.Forms.MenuMerge.MergeItems;
            this.mnuStrumenti.Text = "&Strumenti";
            // 
            // mnuOpzioni
            // 
            this.mnuOpzioni.Enabled = false;
            this.mnuOpzioni.Index = 1;
            this.mnuOpzioni.Text = "&Opzioni";
            this.mnuOpzioni.Visible = false;
            // 
            // WMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.sbrpStrip);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.Menu = this.mainMenu;
            this.Name = "WMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Test censimento";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WMain_FormClosing);
            this.Load += new System.EventHandler(this.WMain_Load);
            this.Shown += new System.EventHandler(this.WMain_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.WMain_KeyDown);
            this.sbrpStrip.ResumeLayout(false);
            this.sbrpStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region Properties

        private ILog log;
        private IUser user;
        private IMillewin millewin;
        /// <summary>
        /// Null when the region code matched no known value.
        /// </summary>
        private ILogicIDE logicIDE;
        private string[] commandLineArgs;

        #endregion Properties

        private IContainer components;
        private StatusStrip sbrpStrip;
        private ToolStripStatusLabel stbLabel;
        private MainMenu mainMenu;
        private MenuItem mnuStrumenti;
        private MenuItem mnuOpzioni;

        private string username;
        private string password;
        /// <summary>
        /// Region code read from the database in the constructor.
        /// </summary>
        private string regione;
        private string menuDaAprire;
        private string titolo;
    }
}
