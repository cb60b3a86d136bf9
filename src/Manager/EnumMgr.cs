/*
 * Holds the enumerations shared across the framework: database selectors that SettingMgr maps to
 * application-state keys, negative error codes used by data-access code, and authentication event
 * types.
 */
namespace Velveria.Framework.Manager
{
    public class EnumMgr
    {
        public EnumMgr()
        { }

        /// <summary>
        /// Each member name matches the application-state key SettingMgr reads and GlobalMgr.Start
        /// copies from appSettings.
        /// </summary>
        public enum DB
        {
            Account,
            TimeValue,
            TimeLog,
            TimeAdmin
        }

        public enum ErrorCode
        {
            /// <summary>
            /// Codes are grouped by their ten-thousands value; dbError at -9999 sits outside those
            /// groups.
            /// </summary>
            param = -10000,
            ReportCnt = -10001,
            exception = -20000,
            auth = -30000,
            auth_phone = -30001,
            nonUser = -40000,
            leaveRequestUser = -40001,
            leaveUser = -40002,
            blockUser = -40003,
            etcUser = -40004,
            userExists = -40005,
            pwdNotsame = -40006,
            HoldUser = -40007,
            Pwd_phone_not_Match = -40008,
            UnableWriteReview = -40009,
            CreateReviewFolderError = -40010,
            UserStatusError = -40011,
            authBlockJoin = -50001,
            authBlockLogin = -50002,
            authBlockLeave = -50003,
            authBlockrejoin = -50004,
            NoBeacon = -60000,
            NotEnoughMin = -70000,
            NoCouponUse = -70001,
            NotEnoughCoin = -70002,
            CoinUnitError = -70003,
            MaxCoinError = -70004,
            WrongShopPwd = -70005,
            ShopStatusError = -70006,
            /// <summary>
            /// DonationDac logs this code in every catch block and returns it from its failed use
            /// call.
            /// </summary>
            frameworkExeption = -80000,
            donationError = -90000,
            ReviewDeleteError = -90001,
            dbError = -9999,
        }

        /// <summary>
        /// 이력관리를 위해 추가
        /// </summary>
        public enum AuthType
        {
            /// <summary>
            /// Numbering starts at 1, so default(AuthType), which is 0, is not a named member.
            /// </summary>
            join = 1,
            login = 2,
            leave = 3,
            reJoin = 4,
            password = 5
        }
    }
}
