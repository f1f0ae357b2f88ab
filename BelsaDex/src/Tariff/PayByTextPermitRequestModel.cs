/*
 * Holds an incoming text-message request as raw strings, with a comma-joined log form and a cell
 * number normalised for lookup.
 */
using System;

namespace BelsaDex.Tariff
{
    public class PayByTextPermitRequestModel
    {
        public PayByTextPermitRequestModel()
        {

        }


        public string cell { get; set; }
        public string msg { get; set; }

        public string time { get; set; }

        public string shortcode { get; set; }

        public string msg1 { get; set; }


        public override string ToString()
        {
            return cell + "," + msg + "," + shortcode + "," + msg1 + "," + time;
        }

        /// <summary>
        /// Replaces a leading 44 with 0, so "441234" becomes "01234". Other numbers pass through
        /// unchanged, and a null cell throws.
        /// </summary>
        public string CleanCellNumberForSearch
        {
            get
            {
                if (cell.StartsWith("44"))
                    return "0" + cell.Substring(2, (cell.Length - 2));
                else
                    return cell;
            }
        }

    }
}
