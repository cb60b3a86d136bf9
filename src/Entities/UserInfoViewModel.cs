/*
 * Plain data holder for one user's account, profile, device and setting fields; it carries values
 * only and runs no checks.
 */
using System;

namespace Velveria.Framework.Entities
{
   public class UserInfoViewModel
    {
        #region Properties

        public int u_idx { get; set; }

        public string email { get; set; }

        public DateTime regdate { get; set; }

        public string phone { get; set; }

        public string device_id { get; set; }

        public string app_id { get; set; }

        public int u_status { get; set; }

        /// <summary>
        /// DeleteRequestDate and DeleteCompleteDate are non-nullable, so an unset date reads as
        /// DateTime.MinValue, not null.
        /// </summary>
        public DateTime DeleteRequestDate { get; set; }

        public DateTime DeleteCompleteDate { get; set; }

        public string addr { get; set; }

        public string birth_Year { get; set; }

        public string birth_Month { get; set; }

        public string birth_Day { get; set; }

        public string sex { get; set; }

        public string os_type { get; set; }

        public int min { get; set; }

        public int coin { get; set; }

        public int cafe_idx { get; set; }

        public string cafe_logo { get; set; }

        /// <summary>
        /// isNotice, isPush, isAutoExchangeCoin and isAutoCheckin are strings rather than bools, so
        /// any text is accepted as it is.
        /// </summary>
        public string isNotice { get; set; }

        public string isPush { get; set; }

        public string isAutoExchangeCoin { get; set; }

        public string isAutoCheckin { get; set; }

       #endregion Properties
    }
}
