/*
 * Exercises the birthday window end to end through the text-file contact store. Each test writes a
 * contacts file in the temp folder, points MANILABIRTHDAY_CONTACTS at it and builds a
 * frmManilaBirthday, then checks the header, the list rows and the menu entries. The rows are read
 * from KListControl's private items field by reflection. Menus are driven with PerformClick and
 * row clicks through the protected OnMouseClick, while windows that run modally or on another
 * thread are found in Application.OpenForms. Dates are built from DateTime.Today, so the expected
 * day counts and ages hold whatever day the tests run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MichyPrima.ManilaDotNetSDK;
using Microsoft.WindowsMobile.PocketOutlook;
using Xunit;

namespace ManilaBirthday.Tests
{
    // One class, so that the tests, which share the contacts file setting, run one after another.
    public class FormTests
    {
        /// <summary>
        /// Read once for the whole class, so every expected date is measured from the same day.
        /// </summary>
        private static readonly DateTime Today = DateTime.Today;

        /// <summary>
        /// Builds a line in the format the store parses: fields joined by ';', the birthday as
        /// yyyy-MM-dd or empty when null, and the picture file name last. For example, Line("Ann",
        /// "Today", new DateTime(1994, 3, 5)) gives "Ann;Today;1994-03-05;", where the trailing
        /// empty field means no picture.
        /// </summary>
        private static string Line(string first, string last, DateTime? birthday, string picture = "")
        {
            return first + ";" + last + ";" + (birthday.HasValue ? birthday.Value.ToString("yyyy-MM-dd") : "") + ";" + picture;
        }

        /// <summary>
        /// Overwrites one fixed file on every call and sets the variable that the store reads on
        /// each access. Every later read, the form's included, therefore sees only these lines.
        /// </summary>
        private static void WriteContacts(params string[] lines)
        {
            string path = Path.Combine(Path.GetTempPath(), "manilabirthday-test", "contacts.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
            Environment.SetEnvironmentVariable("MANILABIRTHDAY_CONTACTS", path);
        }

        /// <summary>
        /// The file must be in place before construction, because the tests read the list right
        /// after new without any further call.
        /// </summary>
        private static frmManilaBirthday Start(params string[] lines)
        {
            WriteContacts(lines);
            return new frmManilaBirthday();
        }

        /// <summary>
        /// GetField is asked of KListControl, not of the derived BirthdayKListControl, because the
        /// private field is declared on the base class. The cast returns the live list in YIndex
        /// order, and Single fails the test unless there is exactly one such list.
        /// </summary>
        private static List<ManilaPanelItem> Rows(Form form)
        {
            KListControl list = form.Controls.OfType<BirthdayKListControl>().Single();
            return (List<ManilaPanelItem>)typeof(KListControl).GetField("items", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
        }

        /// <summary>
        /// Matches the "  First Last" prefix that the rows are expected to begin with. Single fails
        /// if no row or several rows match.
        /// </summary>
        private static ManilaPanelItem Row(Form form, string name)
        {
            return Rows(form).Single(r => r.MainText.StartsWith("  " + name));
        }

        /// <summary>
        /// Searches the submenu of the second top-level menu for an exact text match. Quit is found
        /// in the top-level menu instead.
        /// </summary>
        private static MenuItem MenuEntry(Form form, string text)
        {
            return form.Menu.MenuItems[1].MenuItems.Cast<MenuItem>().Single(m => m.Text == text);
        }

        /// <summary>
        /// Polls up to 200 times, 50 ms apart (about 10 seconds), pumping this thread's messages
        /// between tries. The final call returns null if nothing ever turned up.
        /// </summary>
        private static T Wait<T>(Func<T> find) where T : class
        {
            for (int i = 0; i < 200 && find() == null; i++)
            {
                Thread.Sleep(50);
                Application.DoEvents();
            }
            return find();
        }

        [Fact]
        public void StartListsTheContactsWithABirthdayFromToday()
        {
            // Dan has no birthday and Cid's fell ten days ago, so three rows are expected, ordered
            // by the days left until each birthday: Ann (0), Bob (5), and then Cid, nearly a year
            // away.
            frmManilaBirthday form = Start(
                Line("Cid", "Past", Today.AddDays(-10).AddYears(-50)),
                Line("Dan", "None", null),
                Line("Bob", "Soon", Today.AddDays(5).AddYears(-40)),
                Line("Ann", "Today", Today.AddYears(-30)));

            Assert.Equal("Birthdays (3)", form.Controls.OfType<ManilaHeader>().Single().Text);
            List<ManilaPanelItem> rows = Rows(form);
            Assert.Equal(new[] { "  Ann Today  (today)", "  Bob Soon  (in 5 days)" }, rows.Take(2).Select(r => r.MainText));
            // Only the prefix is checked because Cid's count depends on the length of the coming
            // year.
            Assert.StartsWith("  Cid Past  (in ", rows[2].MainText);
            // The secondary text is two spaces, the birth date in short form, " - " and the age on
            // the coming birthday: 30 for Ann today.
            Assert.Equal("  " + Today.AddYears(-30).ToShortDateString() + " - 30 Years", rows[0].SecondaryText);
            Assert.Equal("  " + Today.AddDays(5).AddYears(-40).ToShortDateString() + " - 40 Years", rows[1].SecondaryText);
        }

        [Theory]
        [InlineData("en-US")]
        [InlineData("de-DE")]
        public void StartLoadsBirthdaysFromJanuary1901InEveryCulture(string culture)
        {
            // The store parses the restriction date with the current culture. Running under
            // month-first en-US and day-first de-DE checks that the lower bound, which the
            // expectations put at 1 January 1901, is read the same way in both.
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                frmManilaBirthday form = Start(
                    Line("Old", "Timer", new DateTime(1900, 12, 31)),
                    Line("New", "Century", new DateTime(1901, 1, 1)),
                    Line("No", "Date", null));
                Assert.Equal("Birthdays (1)", form.Controls.OfType<ManilaHeader>().Single().Text);
                // "  New Century" is 13 characters, so Substring drops any day-count suffix.
                Assert.Equal("  New Century", Rows(form).Single().MainText.Substring(0, 13));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = before;
            }
        }

        [Fact]
        public void FromTheBeginningListsJanuaryFirstAndFromTodayRestoresTheDayCounts()
        {
            frmManilaBirthday form = Start(
                Line("Dec", "Last", new DateTime(1970, 12, 31)),
                Line("Jan", "First", new DateTime(1970, 1, 1)),
                Line("Ann", "Today", Today.AddYears(-30)));
            MenuItem days = MenuEntry(form, "show days from today");

            // Calendar order with no day counts is expected: 1 January first, 31 December last,
            // and the days entry unchecked and greyed out.
            MenuEntry(form, "from the beginning").PerformClick();
            Assert.Equal("  Jan First", Rows(form).First().MainText);
            Assert.Equal("  Dec Last", Rows(form).Last().MainText);
            Assert.All(Rows(form), r => Assert.DoesNotContain("(", r.MainText));
            Assert.False(days.Checked);
            Assert.False(days.Enabled);

            // Switching back restores the counts and re-enables the entry.
            MenuEntry(form, "from Today").PerformClick();
            Assert.Equal("  Ann Today  (today)", Rows(form).First().MainText);
            Assert.True(days.Checked);
            Assert.True(days.Enabled);

            // Unchecking before the round trip shows that the choice is kept rather than reset to
            // checked.
            days.PerformClick();
            MenuEntry(form, "from the beginning").PerformClick();
            MenuEntry(form, "from Today").PerformClick();
            Assert.Equal("  Ann Today", Rows(form).First().MainText);
            Assert.False(days.Checked);
            Assert.True(days.Enabled);
        }

        [Fact]
        public void ShowDaysFromTodayTogglesTheDayCounts()
        {
            frmManilaBirthday form = Start(Line("Ann", "Today", Today.AddYears(-30)), Line("Bob", "Soon", Today.AddDays(5).AddYears(-40)));
            MenuItem days = MenuEntry(form, "show days from today");

            // Each click flips the suffix off and back on, in the same row order.
            days.PerformClick();
            Assert.Equal(new[] { "  Ann Today", "  Bob Soon" }, Rows(form).Select(r => r.MainText));
            days.PerformClick();
            Assert.Equal(new[] { "  Ann Today  (today)", "  Bob Soon  (in 5 days)" }, Rows(form).Select(r => r.MainText));
        }

        [Fact]
        public void ClickOnARowOpensThatContactsCardAndReturns()
        {
            frmManilaBirthday form = Start(Line("Ann", "Today", Today.AddYears(-30)), Line("Bob", "Soon", Today.AddDays(5).AddYears(-40)));
            BirthdayKListControl list = form.Controls.OfType<BirthdayKListControl>().Single();
            MethodInfo onMouseClick = typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance);

            // OnMouseClick is protected, hence the reflection. With no scrolling, y = 74 gives row
            // (74 - 0) / 64 = 1, which is Bob, the second row.
            onMouseClick.Invoke(list, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, 64 + 10, 0) });

            // The card is looked up by its caption, the contact's full name. Polling allows for it
            // opening after the click has returned.
            Form card = Wait(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Bob Soon"));
            Assert.NotNull(card);
            Assert.Contains(Today.AddDays(5).AddYears(-40).ToShortDateString(), card.Controls[0].Text);
            // Invoke runs Close on the thread that owns the card's handle.
            card.Invoke(new MethodInvoker(card.Close));
            MenuEntry(form, "show days from today").PerformClick();
            // A menu click still updating the rows shows that the window keeps working after the
            // card closes.
            Assert.Equal("  Ann Today", Rows(form)[0].MainText);
        }

        [Fact]
        public void AboutShowsTheCreditsBox()
        {
            frmManilaBirthday form = Start(Line("Ann", "Today", Today.AddYears(-30)));
            Form box = null;
            // The message box blocks in a modal loop that still dispatches this thread's timer
            // ticks. Every 100 ms the handler looks for the box by caption and, once it is found,
            // stops itself, checks the label and presses OK.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Manila Birthday v1.3");
                if (box != null)
                {
                    timer.Stop();
                    Assert.Contains("(c)2009 Sam Sample", box.Controls.OfType<Label>().Single().Text);
                    box.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                }
            };
            timer.Start();

            MenuEntry(form, "about").PerformClick();

            Assert.NotNull(box);
            // Pressing OK ends ShowDialog, and the using block in MessageBoxShow then disposes the
            // box.
            Assert.True(box.IsDisposed);
        }

        [Fact]
        public void QuitClosesTheWindowAndEndsTheProgram()
        {
            WriteContacts(Line("Ann", "Today", Today.AddYears(-30)));
            Form form = null;
            // Waits until the main window is shown, then clicks the top-level Quit entry. It runs
            // on every idle pass of the program thread's loop.
            EventHandler quit = (s, e) =>
            {
                form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is frmManilaBirthday);
                if (form != null && form.Visible)
                {
                    form.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Quit").PerformClick();
                }
            };
            MethodInfo main = typeof(frmManilaBirthday).Assembly.GetType("ManilaBirthday.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            // Main runs on its own background thread, so Join can time out and a hung loop cannot
            // keep the test process alive. Application.Idle is per thread, so the handler is
            // attached there before Main starts its loop.
            Thread program = new Thread(() =>
            {
                Application.Idle += quit;
                main.Invoke(null, null);
                Application.Idle -= quit;
            }) { IsBackground = true };

            program.Start();

            // Main returning means its message loop has ended.
            Assert.True(program.Join(20000), "Main did not return");
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void PictureIsScaledTo60By60()
        {
            // The file is written next to the contacts file because the store resolves picture
            // names relative to that folder.
            string picture = Path.Combine(Path.GetTempPath(), "manilabirthday-test", "red.png");
            Directory.CreateDirectory(Path.GetDirectoryName(picture));
            using (Bitmap red = new Bitmap(120, 90))
            {
                using (Graphics g = Graphics.FromImage(red))
                {
                    g.Clear(Color.Red);
                }
                red.Save(picture, ImageFormat.Png);
            }

            // The 120×90 source is expected back as 60×60, red at its centre. Bob's empty picture
            // field should leave Image null.
            frmManilaBirthday form = Start(Line("Ann", "Today", Today.AddYears(-30), "red.png"), Line("Bob", "Soon", Today.AddDays(5)));

            Bitmap avatar = (Bitmap)Rows(form)[0].Image;
            Assert.Equal(new Size(60, 60), avatar.Size);
            Assert.Equal(Color.Red.ToArgb(), avatar.GetPixel(30, 30).ToArgb());
            Assert.Null(Rows(form)[1].Image);
        }

        [Fact]
        public void ComparerOrdersByMonthAndDayWhateverTheYear()
        {
            // Month and day give C (1/20), B (3/4), A (3/5), D (12/1). Sorting on the full date
            // would give B, D, A, C instead, so "CBAD" proves the years are ignored.
            WriteContacts(Line("A", "A", new DateTime(1990, 3, 5)), Line("B", "B", new DateTime(1950, 3, 4)),
                Line("C", "C", new DateTime(2000, 1, 20)), Line("D", "D", new DateTime(1970, 12, 1)));
            ArrayList contacts = new ArrayList();
            foreach (Contact c in new OutlookSession().Contacts.Items)
            {
                contacts.Add(new birthdayContact(c));
            }
            birthdayContact any = (birthdayContact)contacts[0];

            contacts.Sort(new BirthdayComparer());
            Assert.Equal("CBAD", string.Concat(contacts.Cast<birthdayContact>().Select(c => c.Firstname)));
            contacts.Sort(new BirthdayComparer(SortDirection.Desc));
            Assert.Equal("DABC", string.Concat(contacts.Cast<birthdayContact>().Select(c => c.Firstname)));

            IComparer asc = new BirthdayComparer(), desc = new BirthdayComparer(SortDirection.Desc);
            // Ascending puts null first and descending puts it last, and two nulls compare equal.
            Assert.Equal(0, asc.Compare(null, null));
            Assert.True(asc.Compare(null, any) < 0 && asc.Compare(any, null) > 0);
            Assert.True(desc.Compare(null, any) > 0 && desc.Compare(any, null) < 0);
        }

        [Fact]
        public void DayCountRunsAcrossTheYearsEnd()
        {
            frmManilaBirthday form = Start(Line("New", "Year", new DateTime(1980, 1, 1)));

            // The contact's next birthday is next 1 January unless today is 1 January. For
            // example, on 30 December of a non-leap year the difference is 2, giving "(in 2
            // days)".
            string newYear = Today.DayOfYear == 1 ? "(today)" : "(in " + (new DateTime(Today.Year + 1, 1, 1) - Today).Days + " days)";
            Assert.Equal("  New Year  " + newYear, Row(form, "New").MainText);
        }

        [Fact]
        public void AgeIsTheComingAgeBeforeOnAndAfterThisYearsBirthday()
        {
            // Birth year 1980 is a leap year, so any month and day exists in it. tomorrow.Year and
            // yesterday.Year keep the expected ages right on 31 December and 1 January. On 10 June
            // 2024, for example, Ahead and Today are 44 and Passed is 45.
            DateTime tomorrow = Today.AddDays(1), yesterday = Today.AddDays(-1);
            frmManilaBirthday form = Start(
                Line("Ahead", "One", new DateTime(1980, tomorrow.Month, tomorrow.Day)),
                Line("Today", "One", new DateTime(1980, Today.Month, Today.Day)),
                Line("Passed", "One", new DateTime(1980, yesterday.Month, yesterday.Day)));

            Assert.EndsWith(" - " + (tomorrow.Year - 1980) + " Years", Row(form, "Ahead").SecondaryText);
            Assert.EndsWith(" - " + (Today.Year - 1980) + " Years", Row(form, "Today").SecondaryText);
            Assert.EndsWith(" - " + (yesterday.Year + 1 - 1980) + " Years", Row(form, "Passed").SecondaryText);
        }

        [Fact]
        public void February29BirthdayIsKeptInAYearWithoutOne()
        {
            frmManilaBirthday form = Start(Line("Leap", "Day", new DateTime(2000, 2, 29)));

            // The birthday is celebrated on the last day of February: the 28th in a common year
            // and the 29th in a leap year. From the day after that celebration, the age counts
            // next year's. In 2023, for example, on 1 March the expected age is 23 + 1 = 24, while
            // the text still shows 29 February 2000.
            DateTime celebrated = new DateTime(Today.Year, 2, DateTime.DaysInMonth(Today.Year, 2));
            int age = Today.Year - 2000 + (Today <= celebrated ? 0 : 1);
            Assert.Equal("  " + new DateTime(2000, 2, 29).ToShortDateString() + " - " + age + " Years", Row(form, "Leap").SecondaryText);
        }
    }
}
