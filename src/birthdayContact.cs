/*
 * Copies the name, picture, birthday and item id of Outlook contacts into plain records, and
 * supplies a comparer that orders those records by month and then day, ignoring the year. The
 * comparer reads only the two-digit Month and Day strings set in the constructor. Its sort
 * direction is fixed when it is created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.WindowsMobile.PocketOutlook;
using System.Drawing;

namespace ManilaBirthday
{
    public enum SortDirection { Asc, Desc }

    public class birthdayContact
    {
        public string Lastname = "";
        public string Firstname = "";
        public Image Picture;
        public DateTime BirthDay;
        /// <summary>
        /// Padded to two digits ("3" becomes "03"), so comparing them as strings gives the same
        /// order as comparing the numbers.
        /// </summary>
        public string Month, Day;
        public ItemId itemid;

        public birthdayContact(Contact c)
        {
            Lastname = c.LastName;
            Firstname = c.FirstName;
            Picture = c.Picture;
            BirthDay = c.Birthday;
            this.Month = c.Birthday.Month.ToString("D2");
            this.Day = c.Birthday.Day.ToString("D2");
            this.itemid = c.ItemId;
        }
    }

    public class BirthdayComparer : IComparer 
    {
        private SortDirection m_direction;

        /// <summary>
        /// m_direction keeps its default value, Asc, the first enum member.
        /// </summary>
        public BirthdayComparer() { }

        public BirthdayComparer(SortDirection direction)
        {
            this.m_direction = direction;
        }

        int IComparer.Compare(Object x,Object y)
        {
            birthdayContact A = (birthdayContact)x;
            birthdayContact B = (birthdayContact)y;
            // Nulls go first in ascending order and last in descending order.
            if (A == null && B == null)
            {
                return 0;
            }
            if (A == null && B != null)
            {
                if (m_direction == SortDirection.Asc)
                {
                    return (-1);
                }
                return 1;
            }
            if (A != null && B == null)
            {
                if (m_direction == SortDirection.Asc)
                {
                    return 1;
                }
                return (-1);
            }

            // The year is never compared, so a 1990-03-05 birthday sorts before a 1975-03-20 one.
            if (A.Month != B.Month)
            {
                if (m_direction == SortDirection.Asc)
                {
                    return A.Month.CompareTo(B.Month);
                }
                else
                {
                    return B.Month.CompareTo(A.Month);
                }
            }
            if (m_direction == SortDirection.Asc)
            {
                return A.Day.CompareTo(B.Day);
            }
            else
            {
                return B.Day.CompareTo(A.Day);
            }
        }
    }
}
