/*
 * Main form. The constructor loads the Outlook contacts whose birthday passes a date restriction,
 * wraps each one in birthdayContact, and sorts them by month and day. It then fills a
 * BirthdayKListControl placed under the header. Each menu handler updates the check marks and
 * calls buildList, which clears the list and re-adds every contact. The contacts appear either in
 * calendar order or starting from today's date and wrapping around. showAnzahlTage holds the
 * days-count choice so that it survives the "from the beginning" option, which forces the check
 * mark off.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using Microsoft.WindowsMobile.PocketOutlook;
using MichyPrima.ManilaDotNetSDK;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using ManilaBirthday.Properties;

namespace ManilaBirthday
{
	public class frmManilaBirthday : System.Windows.Forms.Form
	{
		/// <SUMMARY>
		/// Required designer variable.
		/// </SUMMARY>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem mi_Quit;
		private System.Windows.Forms.MenuItem mi_Menu;
		private MichyPrima.ManilaDotNetSDK.ManilaHeader manilaHeader1;
		private System.Windows.Forms.MenuItem mi_Filter;
		private System.Windows.Forms.MenuItem mi_Filter_Heute;
		private System.Windows.Forms.MenuItem mi_Filter_eineWoche;
		private System.Windows.Forms.MenuItem mi_Filter_einenMonat;
		private System.Windows.Forms.MenuItem mi_Filter_diesesJahr;
		private System.Windows.Forms.MenuItem mi_Filter_alle;
		private System.Windows.Forms.MenuItem mi_fromBeginning;
		private System.Windows.Forms.MenuItem mi_fromToday;
        private MenuItem mi_DaysFromToday;
        private MenuItem menuItem1;
        private MenuItem mi_about;

		
		
		/// <summary>
		/// Created after InitializeComponent, so the header height is already known when this
		/// control is sized to fill the client area below it.
		/// </summary>
		private BirthdayKListControl birthdayKListControl;
		private ContactCollection outlookContacts;
		private OutlookSession outlookSession = new OutlookSession();
        private DateTime startDate = new DateTime(DateTime.Now.Year, 1, 1);
        private System.Collections.ArrayList contacts = new System.Collections.ArrayList();
        private Filter filter = Filter.alle;
        /// <summary>
        /// Holds the user's days-count choice. It lets "from Today" restore the check mark that
        /// "from the beginning" clears.
        /// </summary>
        private bool showAnzahlTage = false;

		private const string nl= "\r\n";
		enum Filter {Heute,Woche,Monat,Jahr,alle};
		public frmManilaBirthday()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			birthdayKListControl = new BirthdayKListControl();
			this.birthdayKListControl.Top = this.manilaHeader1.Height;
			this.birthdayKListControl.Left = 0;
			this.birthdayKListControl.Width = this.ClientRectangle.Width;
			this.birthdayKListControl.Height = this.ClientRectangle.Height - this.manilaHeader1.Height;
            showAnzahlTage = mi_DaysFromToday.Checked;

			this.Controls.Add(this.birthdayKListControl);
		
			CultureInfo myCI = CultureInfo.CurrentCulture;
			string shortDateFormat = myCI.DateTimeFormat.ShortDatePattern;
			// Builds January 1, 1901 in the device's short date pattern, e.g. "dd.MM.yyyy" gives
			// "01.01.1901" and "M/d/yyyy" gives "1/1/1901".
			shortDateFormat = new DateTime(1901, 1, 1).ToString(shortDateFormat, myCI);

			// The query embeds the date in the current culture's short date format, built just
			// above.
			outlookContacts = this.outlookSession.Contacts.Items.Restrict("[Birthday] >= " + shortDateFormat);
			

			foreach (Contact ct in this.outlookContacts)
			{
				this.contacts.Add(new birthdayContact(ct));
			}
			// buildList depends on this month/day order and never sorts the list itself.
			contacts.Sort(new BirthdayComparer());
			this.manilaHeader1.FontStyle = FontStyle.Bold;
			buildList();
		}

		/// <SUMMARY>
		/// Clean up any resources being used.
		/// </SUMMARY>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <SUMMARY>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </SUMMARY>
		private void InitializeComponent()
		{
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.mi_Quit = new System.Windows.Forms.MenuItem();
            this.mi_Menu = new System.Windows.Forms.MenuItem();
            this.mi_Filter = new System.Windows.Forms.MenuItem();
            this.mi_Filter_Heute = new System.Windows.Forms.MenuItem();
            this.mi_Filter_eineWoche = new System.Windows.Forms.MenuItem();
            this.mi_Filter_einenMonat = new System.Windows.Forms.MenuItem();
            this.mi_Filter_diesesJahr = new System.Windows.Forms.MenuItem();
            this.mi_Filter_alle = new System.Windows.Forms.MenuItem();
            this.mi_fromBeginning = new System.Windows.Forms.MenuItem();
            this.mi_fromToday = new System.Windows.Forms.MenuItem();
            this.mi_DaysFromToday = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.mi_about = new System.Windows.Forms.MenuItem();
            this.manilaHeader1 = new MichyPrima.ManilaDotNetSDK.ManilaHeader();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.mi_Quit);
            this.mainMenu1.MenuItems.Add(this.mi_Menu);
            // 
            // mi_Quit
            // 
            this.mi_Quit.Text = "Quit";
            this.mi_Quit.Click += new System.EventHandler(this.mi_Quit_Click);
            // 
            // mi_Menu
            // 
            this.mi_Menu.MenuItems.Add(this.mi_Filter);
            this.mi_Menu.MenuItems.Add(this.mi_fromBeginning);
            this.mi_Menu.MenuItems.Add(this.mi_fromToday);
            this.mi_Menu.MenuItems.Add(this.mi_DaysFromToday);
            this.mi_Menu.MenuItems.Add(this.menuItem1);
            this.mi_Menu.MenuItems.Add(this.mi_about);
            this.mi_Menu.Text = "Menu";
            // 
            // mi_Filter
            // 
            this.mi_Filter.Enabled = false;
            this.mi_Filter.MenuItems.Add(this.mi_Filter_Heute);
            this.mi_Filter.MenuItems.Add(this.mi_Filter_eineWoche);
            this.mi_Filter.MenuItems.Add(this.mi_Filter_einenMonat);
            this.mi_Filter.MenuItems.Add(this.mi_Filter_diesesJahr);
            this.mi_Filter.MenuItems.Add(this.mi_Filter_alle);
            this.mi_Filter.Text = "Filter";
            // 
            // mi_Filter_Heute
            // 
            this.mi_Filter_Heute.Text = "Heute";
            this.mi_Filter_Heute.Click += new System.EventHandler(this.mi_Filter_Click);
            // 
            // mi_Filter_eineWoche
            // 
            this.mi_Filter_eineWoche.Text = "eine Woche";
            this.mi_Filter_eineWoche.Click += new System.EventHandler(this.mi_Filter_Click);
            // 
            // mi_Filter_einenMonat
            // 
            this.mi_Filter_einenMonat.Text = "einen Monat";
            this.mi_Filter_einenMonat.Click += new System.EventHandler(this.mi_Filter_Click);
            // 
            // mi_Filter_diesesJahr
            // 
            this.mi_Filter_diesesJahr.Text = "dieses Jahr";
            this.mi_Filter_diesesJahr.Click += new System.EventHandler(this.mi_Filter_Click);
            // 
            // mi_Filter_alle
            // 
            this.mi_Filter_alle.Checked = true;
            this.mi_Filter_alle.Text = "alle";
            this.mi_Filter_alle.Click += new System.EventHandler(this.mi_Filter_Click);
            // 
            // mi_fromBeginning
            // 
            this.mi_fromBeginning.Text = "from the beginning";
            this.mi_fromBeginning.Click += new System.EventHandler(this.mi_from_Click);
            // 
            // mi_fromToday
            // 
            this.mi_fromToday.Checked = true;
            this.mi_fromToday.Text = "from Today";
            this.mi_fromToday.Click += new System.EventHandler(this.mi_from_Click);
            // 
            // mi_DaysFromToday
            // 
            this.mi_DaysFromToday.Checked = true;
            this.mi_DaysFromToday.Text = "show days from today";
            this.mi_DaysFromToday.Click += new System.EventHandler(this.mi_DaysFromToday_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "-";
            // 
            // mi_about
            // 
            this.mi_about.Text = "about";
            this.mi_about.Click += new System.EventHandler(this.mi_about_Click);
            // 
            // manilaHeader1
            // 
            this.manilaHeader1.Dock = System.Windows.Forms.DockStyle.Top;
            this.manilaHeader1.Location = new System.Drawing.Point(0, 0);
            this.manilaHeader1.Name = "manilaHeader1";
            this.manilaHeader1.Size = new System.Drawing.Size(480, 48);
            // 
            // frmManilaBirthday
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 536);
            this.Controls.Add(this.manilaHeader1);
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(0, 52);
            this.Menu = this.mainMenu1;
            this.Name = "frmManilaBirthday";
            this.Text = "Birthdays";
            this.ResumeLayout(false);

		}
		#endregion

		private void buildList()
		{
			this.manilaHeader1.Text = "Birthdays ("  + contacts.Count.ToString()+ ")";
			// Besides clearing the items, this resets LastItem, so YIndex numbering starts again
			// at zero.
			this.birthdayKListControl.Clear();

			int j = 0;
			if (this.mi_fromBeginning.Checked)
			{
                foreach (birthdayContact contact in contacts)
                {
                    this.birthdayKListControl.AddItem(contact,this.mi_DaysFromToday.Checked);
                }
			}
			else
			{
				// Finds the first contact whose birthday is today or later in the year: a later
				// month, or the same month with a day not before today. Example: today is 03-15
				// and the sorted list is 01-02, 03-10, 03-15, 07-01, which gives j = 2. If every
				// birthday has already passed, no break happens and j stays 0, so the list is
				// shown in plain calendar order.
				for (int i=0;i<contacts.Count;i++)
				{
					if ((contacts[i] as birthdayContact).Month.CompareTo(DateTime.Today.Month.ToString("D2")) > 0)
					{
						j = i;
						break;
					}
					if ((contacts[i] as birthdayContact).Month == DateTime.Today.Month.ToString("D2"))
					{
						if ((contacts[i] as birthdayContact).Day.CompareTo(DateTime.Today.Day.ToString("D2")) >= 0)
						{
							j = i;
							break;
						}
					}
				}
				// Shows index j to the end first and then the wrapped part, 0 to j-1. In the
				// example that order is 03-15, 07-01, 01-02, 03-10.
				for (int i=j;i<contacts.Count;i++)
				{
					this.birthdayKListControl.AddItem(contacts[i] as birthdayContact,this.mi_DaysFromToday.Checked);
				}
				for (int i=0;i<j;i++)
				{
					this.birthdayKListControl.AddItem(contacts[i] as birthdayContact,this.mi_DaysFromToday.Checked);
				}
			
			}
			// Clears the wait cursor that mi_from_Click sets before rebuilding.
			Cursor.Current = Cursors.Default;

		}

		public void ContactItem_OnClick(object Sender)
		{
			BirthdayPanelItem b = Sender as BirthdayPanelItem;
	
			Contact cnt = new Contact(b.ItemId);
			// Opens the contact dialog on its own thread, so the click handler returns without
			// waiting for it to close.
			Thread t = new Thread(new ThreadStart(cnt.ShowDialog));
			t.Start();
		}

		private void mi_Quit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void mi_Filter_Click(object sender, System.EventArgs e)
		{
			MenuItem m = sender as MenuItem;
			// Clears all five filter items and checks only the one clicked, so they behave like a
			// radio group. filter records which item was chosen.
			mi_Filter_alle.Checked = false;
			mi_Filter_diesesJahr.Checked = false;
			mi_Filter_einenMonat.Checked = false;
			mi_Filter_eineWoche.Checked = false;
			mi_Filter_Heute.Checked = false;
			m.Checked = true;
			if (m == mi_Filter_Heute)
			{
				filter = Filter.Heute;
			}
			if (m == mi_Filter_eineWoche)
			{
				filter = Filter.Woche;
			}
			if (m == mi_Filter_einenMonat)
			{
				filter = Filter.Monat;
			}
			if (m == mi_Filter_diesesJahr)
			{
				filter = Filter.Jahr;
			}
			if (m == mi_Filter_alle)
			{
				filter = Filter.alle;
			}
			buildList();
		}

		private void mi_from_Click(object sender, System.EventArgs e)
		{
			// The same radio-group pattern, applied to the two start options.
			mi_fromToday.Checked = false;
			mi_fromBeginning.Checked = false;
			(sender as MenuItem).Checked = true;
			if (mi_fromBeginning.Checked)	
			{
				// The calendar-order view turns the days count off and disables it. showAnzahlTage
				// is left unchanged so that switching back can restore it.
				this.startDate = new DateTime(DateTime.Now.Year,1,1);
				mi_DaysFromToday.Checked = false;
                mi_DaysFromToday.Enabled = false;
				Cursor.Current = Cursors.WaitCursor;
			}
			else
			{
				this.startDate = DateTime.Now;
                mi_DaysFromToday.Enabled = true;
                mi_DaysFromToday.Checked = showAnzahlTage;
				Cursor.Current = Cursors.WaitCursor;
			}
			buildList();
		}

        private void mi_about_Click(object sender, EventArgs e)
        {
            ManilaMessageBoxHelper.MessageBoxShow("Manila Birthday v1.3", nl + "programmed by" + nl + " (c)2009 Sam Sample" + nl + nl + "(ManilaDotNetSDK by MichyPrima)","OK");
        }

        private void mi_DaysFromToday_Click(object sender, EventArgs e)
        {
            // Toggles the check mark by hand and saves it in showAnzahlTage. AddItem reads the
            // check state for every item during the rebuild.
            mi_DaysFromToday.Checked = !(mi_DaysFromToday.Checked);
            showAnzahlTage = mi_DaysFromToday.Checked;
            buildList();
        }
	}
}
