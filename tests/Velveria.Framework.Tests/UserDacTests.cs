/*
 * Drives UserDac's stored procedures for phone confirmation, sign-up, device users, login, leaving
 * and holding accounts, zip codes and the refusals reported as EnumMgr.ErrorCode values. Each test
 * starts with WebContext.Begin and takes fresh numbers from Accounts.NewPhone so accounts never
 * collide; Accounts.SignUp creates a member whose password is "pw1234", as later logins show.
 * Confirmation runs in a fixed order: Usp_Web_Set_Auth_Insert records a code and returns its
 * auth_idx, Usp_Web_Set_Auth_CheckProcess confirms it, and only a confirmed code is accepted by
 * Usp_Web_Get_Auth_Check and the temporary password update. Success is reported as 1.
 */
using System;
using System.Data;
using Velveria.Framework.DataValue.User;
using Velveria.Framework.Manager;
using Xunit;

namespace Velveria.Framework.Tests
{
    public class UserDacTests
    {
        /// <summary>
        /// Kept as an int because the procedures take the auth type as a number.
        /// </summary>
        private const int Join = (int)EnumMgr.AuthType.join;

        [Fact]
        public void ConfirmsAPhoneAndIssuesATemporaryPassword()
        {
            WebContext.Begin();
            UserDac users = new UserDac();
            string phone = Accounts.NewPhone();
            Accounts.SignUp(phone);
            int auth_idx, auth_count;
            string block_endDate;

            // The first code for a phone has auth_count 1 and an empty block_endDate.
            Assert.Equal(1, users.Usp_Web_Set_Auth_Insert((int)EnumMgr.AuthType.password, phone, "123456", out auth_idx, out auth_count, out block_endDate));
            Assert.Equal(1, auth_count);
            Assert.Equal("", block_endDate);
            // Before confirmation, checking even the right code is refused.
            Assert.Equal((int)EnumMgr.ErrorCode.auth, users.Usp_Web_Get_Auth_Check(auth_idx, phone, "123456"));
            // A wrong code is refused and leaves auth_count at 1.
            Assert.Equal((int)EnumMgr.ErrorCode.auth, users.Usp_Web_Set_Auth_CheckProcess(auth_idx, "5", phone, "999999", out auth_count, out block_endDate));
            Assert.Equal(1, auth_count);
            Assert.Equal(1, users.Usp_Web_Set_Auth_CheckProcess(auth_idx, "5", phone, "123456", out auth_count, out block_endDate));
            Assert.Equal(1, users.Usp_Web_Get_Auth_Check(auth_idx, phone, "123456"));

            string newPwd;
            // The issued password has 8 characters and works for login at once.
            Assert.Equal(1, users.Usp_Web_Set_Userinfo_TempPassword_update(auth_idx, phone, "123456", out newPwd));
            Assert.Equal(8, newPwd.Length);
            Assert.Equal(1, Accounts.Login(phone, newPwd));
            // A confirmed code serves for one temporary password only; the second request is
            // refused.
            Assert.Equal((int)EnumMgr.ErrorCode.auth, users.Usp_Web_Set_Userinfo_TempPassword_update(auth_idx, phone, "123456", out newPwd));
        }

        [Fact]
        public void SignsUpAndKeepsTheProfile()
        {
            WebContext.Begin();
            UserDac users = new UserDac();
            string phone = Accounts.NewPhone();
            int u_idx = Accounts.SignUp(phone);

            // A new member's defaults, as asserted: address "서울특별시 중구", u_status 1,
            // isAutoExchangeCoin "N" and no DeleteRequestDate.
            DataRow byPhone = users.Usp_Web_Get_Userinfo_By_phone(phone).Rows[0];
            Assert.Equal(u_idx, byPhone["u_idx"]);
            Assert.Equal("서울특별시 중구", byPhone["addr"]);
            Assert.Equal(1, byPhone["u_status"]);
            Assert.Equal("N", byPhone["isAutoExchangeCoin"]);
            Assert.Equal(DBNull.Value, byPhone["DeleteRequestDate"]);

            Assert.Equal(1, users.Usp_Web_Set_Userinfo_update(u_idx, "F", "1985", "12", "31", "부산광역시"));
            Assert.Equal(1, users.Usp_Web_Set_Appid_update(u_idx, "push-token"));
            DataRow byIdx = Accounts.User(u_idx);
            Assert.Equal("F|1985|12|31|부산광역시|push-token", string.Join("|", byIdx["sex"], byIdx["birth_Year"], byIdx["birth_Month"], byIdx["birth_Day"], byIdx["addr"], byIdx["app_id"]));

            // The old password must match before the new one takes effect.
            Assert.Equal(1, users.Usp_Web_Set_Userinfo_Password_update(u_idx, "pw1234", "new5678"));
            Assert.Equal(1, Accounts.Login(phone, "new5678"));
        }

        [Fact]
        public void DeviceUsersBecomeMembers()
        {
            WebContext.Begin();
            UserDac users = new UserDac();
            string device = "device-" + Guid.NewGuid().ToString("N");
            int resultCode, u_idx, again;

            // A device user is created with u_status 0, and its u_idx comes back both through the
            // out parameter and in the row.
            DataTable row = users.Usp_Web_Set_Userinfo_Tempuser_Insert(device, "app", "android", out resultCode, out u_idx);
            Assert.Equal(1, resultCode);
            Assert.Equal(u_idx, row.Rows[0]["u_idx"]);
            Assert.Equal(0, row.Rows[0]["u_status"]);
            // The same device id gives back the same u_idx even with a different app id.
            users.Usp_Web_Set_Userinfo_Tempuser_Insert(device, "app2", "android", out resultCode, out again);
            Assert.Equal(u_idx, again);

            string phone = Accounts.NewPhone();
            // Joining turns the device user into a member in place: the same u_idx gets the phone
            // and password.
            Assert.Equal(1, users.Usp_Web_Set_Userinfo_Tempuser_Join(u_idx, "pw", phone, "2000", "05", "06", "b@mail.example", "F", "addr", device, "app2", "android"));
            Assert.Equal(phone, Accounts.User(u_idx)["phone"]);
            Assert.Equal(1, Accounts.Login(phone, "pw"));
        }

        [Fact]
        public void TransferMovesADeviceUserToTheAccount()
        {
            WebContext.Begin();
            UserDac users = new UserDac();
            string phone = Accounts.NewPhone(), newPhone = Accounts.NewPhone();
            int member = Accounts.SignUp(phone), resultCode, device_user, prev_u_idx;
            users.Usp_Web_Set_Userinfo_Tempuser_Insert("device-" + newPhone, "app-new", "android", out resultCode, out device_user);

            // The member's password and phone authorize the move; afterwards the member's account
            // carries newPhone and the device id, prev_u_idx names the device user, and that
            // user's u_status becomes 3.
            Assert.Equal(1, users.Usp_Web_Set_Userinfo_Tempuser_Transfer(device_user, "pw1234", phone, newPhone, "device-" + newPhone, "app-new", "android", out prev_u_idx));
            Assert.Equal(device_user, prev_u_idx);
            DataRow account = users.Usp_Web_Get_Userinfo_By_phone(newPhone).Rows[0];
            Assert.Equal(member, account["u_idx"]);
            Assert.Equal("device-" + newPhone, account["device_id"]);
            Assert.Equal(3, Accounts.User(device_user)["u_status"]);
        }

        [Fact]
        public void LogsInAndMovesToANewPhone()
        {
            WebContext.Begin();
            string phone = Accounts.NewPhone(), newPhone = Accounts.NewPhone();
            int member = Accounts.SignUp(phone), u_idx;

            // An empty new phone leaves the phone alone while the device id is updated.
            Assert.Equal(1, new UserDac().Usp_Web_Set_Userinfo_Login("pw1234", phone, "", "device-2", "app-2", "android", out u_idx));
            Assert.Equal(member, u_idx);
            Assert.Equal("device-2", Accounts.User(member)["device_id"]);
            // Passing a new phone at login moves the member to that number.
            Assert.Equal(1, Accounts.Login(phone, "pw1234", newPhone));
            Assert.Equal(newPhone, Accounts.User(member)["phone"]);
        }

        [Fact]
        public void LeavesAndHoldsAccounts()
        {
            WebContext.Begin();
            UserDac users = new UserDac();
            string leaving = Accounts.NewPhone(), held = Accounts.NewPhone();
            int u_idx = Accounts.SignUp(leaving);
            Accounts.SignUp(held);
            string deleteDate;

            // deleteDate comes back as text within a second of the stored DeleteRequestDate, and
            // later logins are refused.
            Assert.Equal(1, users.Usp_Web_Set_User_Leave(u_idx, "pw1234", out deleteDate));
            Assert.True(Math.Abs((DateTime.Parse(deleteDate) - (DateTime)Accounts.User(u_idx)["DeleteRequestDate"]).TotalSeconds) < 1);
            Assert.Equal((int)EnumMgr.ErrorCode.leaveRequestUser, Accounts.Login(leaving, "pw1234"));

            // Hold works by phone number, and a held account cannot log in.
            Assert.Equal(1, users.Usp_Web_Set_Userinfo_Hold(held));
            Assert.Equal((int)EnumMgr.ErrorCode.HoldUser, Accounts.Login(held, "pw1234"));
        }

        [Fact]
        public void ListsZipCodes()
        {
            WebContext.Begin();
            UserDac users = new UserDac();
            // Si and gu names come back sorted: two provinces, and three districts for 서울특별시.
            Assert.Equal(5, users.usp_Web_Get_ZipCode_List().Rows.Count);
            DataTable si = users.usp_Web_Get_ZipCode_Si_List();
            Assert.Equal(new object[] { "부산광역시", "서울특별시" }, new[] { si.Rows[0][0], si.Rows[1][0] });
            DataTable gu = users.usp_Web_Get_ZipCode_GU_List("서울특별시");
            Assert.Equal(new object[] { "강남구", "종로구", "중구" }, new[] { gu.Rows[0][0], gu.Rows[1][0], gu.Rows[2][0] });
        }

        [Fact]
        public void RefusesWhatTheAccountRulesForbid()
        {
            WebContext.Begin();
            UserDac users = new UserDac();
            string phone = Accounts.NewPhone(), stranger = Accounts.NewPhone();
            int u_idx = Accounts.SignUp(phone), other, resultCode;

            // Registering a phone that already has a member returns userExists.
            Assert.Equal((int)EnumMgr.ErrorCode.userExists, users.Usp_Web_Set_Userinfo_Insert("pw", phone, "", "", "", "", "", "", "", "", "", out other));
            Assert.Equal((int)EnumMgr.ErrorCode.pwdNotsame, Accounts.Login(phone, "wrong"));
            Assert.Equal((int)EnumMgr.ErrorCode.pwdNotsame, users.Usp_Web_Set_Userinfo_Password_update(u_idx, "wrong", "x"));
            Assert.Equal((int)EnumMgr.ErrorCode.nonUser, Accounts.Login(stranger, "pw1234"));
            Assert.Equal((int)EnumMgr.ErrorCode.nonUser, users.Usp_Web_Set_Userinfo_Hold(stranger));

            users.Usp_Web_Set_Userinfo_Tempuser_Insert("device-" + stranger, "app", "ios", out resultCode, out other);
            // Joining with a phone already taken is refused, and so is joining as an account that
            // is already a member, with UserStatusError.
            Assert.Equal((int)EnumMgr.ErrorCode.userExists, users.Usp_Web_Set_Userinfo_Tempuser_Join(other, "pw", phone, "", "", "", "", "", "", "", "", ""));
            Assert.Equal((int)EnumMgr.ErrorCode.UserStatusError, users.Usp_Web_Set_Userinfo_Tempuser_Join(u_idx, "pw", stranger, "", "", "", "", "", "", "", "", ""));
            int prev_u_idx;
            // Transfer from a member account is refused the same way, and prev_u_idx stays 0.
            Assert.Equal((int)EnumMgr.ErrorCode.UserStatusError, users.Usp_Web_Set_Userinfo_Tempuser_Transfer(u_idx, "pw1234", phone, "", "d", "a", "ios", out prev_u_idx));
            Assert.Equal(0, prev_u_idx);

            string left = Accounts.NewPhone(), deleteDate;
            // A wrong password on leave returns pwdNotsame and an empty deleteDate.
            Assert.Equal((int)EnumMgr.ErrorCode.pwdNotsame, users.Usp_Web_Set_User_Leave(Accounts.SignUp(left), "wrong", out deleteDate));
            Assert.Equal("", deleteDate);
        }

        [Fact]
        public void RefusesWrongAndTooManyCodes()
        {
            WebContext.Begin();
            UserDac users = new UserDac();
            string phone = Accounts.NewPhone();
            int auth_idx = 0, auth_count;
            string block_endDate, newPwd;

            // Five codes for one phone are accepted, auth_count counting from 1 to 5.
            for (int i = 1; i <= 5; i++)
            {
                Assert.Equal(1, users.Usp_Web_Set_Auth_Insert(Join, phone, "111111", out auth_idx, out auth_count, out block_endDate));
                Assert.Equal(i, auth_count);
            }
            // The sixth is refused with a block lasting until the start of tomorrow, and the block
            // also refuses a login-type code for the same phone.
            Assert.Equal((int)EnumMgr.ErrorCode.authBlockJoin, users.Usp_Web_Set_Auth_Insert(Join, phone, "111111", out auth_idx, out auth_count, out block_endDate));
            Assert.Equal(DateTime.Today.AddDays(1), DateTime.Parse(block_endDate));
            Assert.Equal((int)EnumMgr.ErrorCode.authBlockLogin, users.Usp_Web_Set_Auth_Insert((int)EnumMgr.AuthType.login, phone, "111111", out auth_idx, out auth_count, out block_endDate));

            string other = Accounts.NewPhone();
            users.Usp_Web_Set_Auth_Insert(Join, other, "222222", out auth_idx, out auth_count, out block_endDate);
            // Confirming with a phone other than the one the code was issued for gives auth_phone;
            // a different type string gives auth.
            Assert.Equal((int)EnumMgr.ErrorCode.auth_phone, users.Usp_Web_Set_Auth_CheckProcess(auth_idx, "1", phone, "222222", out auth_count, out block_endDate));
            Assert.Equal((int)EnumMgr.ErrorCode.auth, users.Usp_Web_Set_Auth_CheckProcess(auth_idx, "2", other, "222222", out auth_count, out block_endDate));
            // An unconfirmed code cannot produce a temporary password.
            Assert.Equal((int)EnumMgr.ErrorCode.auth, users.Usp_Web_Set_Userinfo_TempPassword_update(auth_idx, other, "222222", out newPwd));
            // Four wrong codes, then a fifth that trips the block at count 5; after that even the
            // right code is refused.
            for (int i = 1; i < 5; i++)
                users.Usp_Web_Set_Auth_CheckProcess(auth_idx, "1", other, "000000", out auth_count, out block_endDate);
            Assert.Equal((int)EnumMgr.ErrorCode.authBlockJoin, users.Usp_Web_Set_Auth_CheckProcess(auth_idx, "1", other, "000000", out auth_count, out block_endDate));
            Assert.Equal(5, auth_count);
            Assert.Equal((int)EnumMgr.ErrorCode.authBlockJoin, users.Usp_Web_Set_Auth_CheckProcess(auth_idx, "1", other, "222222", out auth_count, out block_endDate));
        }
    }
}
