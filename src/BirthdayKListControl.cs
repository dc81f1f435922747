using System;
using System.Windows.Forms;
using System.Threading;
using Microsoft.WindowsMobile.PocketOutlook;
using MichyPrima.ManilaDotNetSDK;
using System.Drawing;

namespace ManilaBirthday
{
    public class BirthdayPanelItem : ManilaPanelItem
    {
        private ItemId _ItemId;
        public ItemId ItemId
        {
            get
            {
                return _ItemId;
            }
            set
            {
                _ItemId = value;
            }
        }
    }
    public class BirthdayKListControl : KListControl
    {
        private int _LastItem;
        public int LastItem
        {
            get
            {
                return _LastItem;
            }
            set
            {
                _LastItem = value;
            }
        }
        public void AddItem(birthdayContact cnt,bool showAnzahlTage)
        {
            BirthdayPanelItem b = new BirthdayPanelItem();
            // Rows get consecutive YIndex values, starting at 0 after Clear.
            b.YIndex = _LastItem++;
            b.OnClick +=
                new ManilaPanelItem.OnClickEventHandler(this.item_OnClick);
            b.MainText = "  " + cnt.Firstname + " " + cnt.Lastname;
            DateTime now = DateTime.Now;
            // The day is clamped to the month's length this year, so a February 29 birthday
            // becomes February 28 in a non-leap year rather than making the DateTime constructor
            // throw.
            DateTime bday = new DateTime(now.Year, cnt.BirthDay.Month, Math.Min(cnt.BirthDay.Day, DateTime.DaysInMonth(now.Year, cnt.BirthDay.Month)));
            if (showAnzahlTage)
            {
                // bday is already clamped, so a February 29 birthday is today on February 28 of a
                // non-leap year.
                if (bday == DateTime.Today)
                {
                    b.MainText += "  (today)";
                }
                else
                {
                    int nowDay = now.DayOfYear;
                    int bdayDay = bday.DayOfYear;
                    int endOfyearDay = new DateTime(now.Year, 12, 31).DayOfYear;
                    int diffDays;
                    // bday is at midnight and now carries the time of day. A birthday still ahead
                    // uses the plain day-of-year difference; otherwise the count runs to December
                    // 31 and on to the birthday's day of next year, clamped the same way. Example: now
                    // is December 30 in a 365-day year (day 364) and the birthday is January 2 (day
                    // 2), so 365 - 364 + 2 = 3.
                    if (bday.CompareTo(now) == 1)
                    {
                        diffDays = bdayDay - nowDay;
                    }
                    else
                    {
                        diffDays = endOfyearDay - nowDay + cnt.BirthDay.AddYears(now.Year + 1 - cnt.BirthDay.Year).DayOfYear;
                    }
                    b.MainText += "  (in " + diffDays.ToString() + " days)";
                }
            }
            b.ItemId = cnt.itemid;
            int years;
            // This is the coming age. Born 1980 with the birthday still ahead in 2024, or today,
            // gives 44; once it has passed, 45.
            if (now.Date.CompareTo(bday) != 1)
            {
                years = now.Year - cnt.BirthDay.Year;
            }
            else
            {
                years = now.Year - cnt.BirthDay.Year + 1;
            }
            b.SecondaryText = "  " + cnt.BirthDay.ToShortDateString() + " - " + years.ToString() + " Years";
            if (cnt.Picture != null)
            {
                Bitmap bitmap = new Bitmap(cnt.Picture);
                Bitmap avatar = new Bitmap(60, 60);
                Graphics g = Graphics.FromImage(avatar);
                // The whole photo is scaled into 60 by 60 pixels, whatever its aspect ratio.
                g.DrawImage(bitmap, new Rectangle(0, 0, avatar.Width, avatar.Height),
                  new Rectangle(0, 0, bitmap.Width, bitmap.Height), GraphicsUnit.Pixel);
                g.Dispose();
                bitmap.Dispose();

                b.Image = avatar;
            }
            this.AddItem(b);
        }
        public void Clear()
        {
            // Resetting the counter lets the rebuilt list start again at YIndex 0.
            _LastItem = 0;
            base.Clear();
        }
        
        public void item_OnClick(object Sender)
        {
            BirthdayPanelItem b = Sender as BirthdayPanelItem;

            Contact cnt = new Contact(b.ItemId);
            // ShowDialog runs on its own thread, so the click handler returns without waiting for
            // it.
            Thread t = new Thread(new ThreadStart(cnt.ShowDialog));
            t.Start();
        }
    }
}
