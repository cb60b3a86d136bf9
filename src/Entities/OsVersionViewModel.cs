/*
 * Plain data holder for one operating-system version record, carrying values only with no logic.
 */
using System;

namespace Velveria.Framework.Entities
{
   public class OsVersionViewModel
    {
        #region Properties

        public string version { get; set; }

        /// <summary>
        /// Non-nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime version_update_date { get; set; }

        public string version_desription { get; set; }

        public string os_type{ get; set; }

        public string version_status{ get; set; }

        public string version_display { get; set; }

        #endregion Properties
    }
}
