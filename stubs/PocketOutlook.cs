// Stand-in for the phone's contact store API (Microsoft.WindowsMobile.PocketOutlook), which only
// the device has. The store is a plain text file named by the environment variable
// MANILABIRTHDAY_CONTACTS (contacts.txt in the working folder when it is not set), one contact a
// line: first name;last name;birthday as yyyy-MM-dd, empty for none;picture file, optional and
// relative to the contacts file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    public class OutlookSession
    {
        public ContactFolder Contacts { get; } = new ContactFolder();
    }

    public class ContactFolder
    {
        /// <summary>
        /// Reads every contact of the file; a contact's ItemId is its line number.
        /// </summary>
        public ContactCollection Items
        {
            get
            {
                List<Contact> contacts = new List<Contact>();
                string[] lines = File.ReadAllLines(Contact.FilePath);
                for (int i = 0; i < lines.Length; i++)
                {
                    if (lines[i].Trim() != "")
                    {
                        contacts.Add(new Contact(lines[i], new ItemId(i)));
                    }
                }
                return new ContactCollection(contacts);
            }
        }
    }

    public class ContactCollection : IEnumerable
    {
        private readonly List<Contact> contacts;

        internal ContactCollection(List<Contact> contacts)
        {
            this.contacts = contacts;
        }

        /// <summary>
        /// Keeps the contacts that meet "[Birthday] >= date", the date written in the current
        /// culture. A contact with no birthday has DateTime.MinValue, so it is left out.
        /// </summary>
        public ContactCollection Restrict(string restriction)
        {
            Match m = Regex.Match(restriction, @"^\[Birthday\]\s*>=\s*(.+)$");
            if (!m.Success)
            {
                throw new ArgumentException("Unsupported restriction: " + restriction);
            }
            DateTime date = DateTime.Parse(m.Groups[1].Value, CultureInfo.CurrentCulture);
            return new ContactCollection(contacts.FindAll(c => c.Birthday >= date));
        }

        public IEnumerator GetEnumerator()
        {
            return contacts.GetEnumerator();
        }
    }

    public class ItemId
    {
        internal readonly int Line;

        internal ItemId(int line)
        {
            Line = line;
        }
    }

    public class Contact
    {
        internal static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("MANILABIRTHDAY_CONTACTS") ?? "contacts.txt"; }
        }

        public string FirstName { get; }
        public string LastName { get; }
        public DateTime Birthday { get; }
        public Image Picture { get; }
        public ItemId ItemId { get; }

        /// <summary>
        /// Reads the contact that id names from the file again.
        /// </summary>
        public Contact(ItemId id) : this(File.ReadAllLines(FilePath)[id.Line], id)
        {
        }

        internal Contact(string line, ItemId id)
        {
            string[] fields = line.Split(';');
            FirstName = fields[0].Trim();
            LastName = fields[1].Trim();
            string birthday = fields[2].Trim();
            Birthday = birthday == "" ? DateTime.MinValue : DateTime.ParseExact(birthday, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (fields.Length > 3 && fields[3].Trim() != "")
            {
                Picture = new Bitmap(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(FilePath)), fields[3].Trim()));
            }
            ItemId = id;
        }

        /// <summary>
        /// Shows the contact's card, a window with the name and the birthday, and returns when it
        /// is closed. It runs a message loop of its own, so the other windows stay usable; like the
        /// device's card, it does not keep the program running once the program's own window closes.
        /// </summary>
        public void ShowDialog()
        {
            Thread.CurrentThread.IsBackground = true;
            Form card = new Form { Text = FirstName + " " + LastName, ClientSize = new Size(200, 60), StartPosition = FormStartPosition.CenterScreen };
            card.Controls.Add(new Label { Text = card.Text + "\r\nBirthday: " + Birthday.ToShortDateString(), Dock = DockStyle.Fill });
            Application.Run(card);
        }
    }
}
