/*
 * Returns the trimmed connection string for a database selector from HttpApplicationState, where
 * GlobalMgr.Start places it.
 */
using System;

using System.Web;

namespace Velveria.Framework.Manager
{
    /// <summary>
    /// 웹 설정값을 가져온다.
    /// </summary>
    public class SettingMgr : ConstantMgr
    {
        /// <summary>
        /// DB 연결값 가져오기
        /// </summary>
        /// <param name="DB"></param>
        /// <returns></returns>
        public static string GetDBConn(EnumMgr.DB DB)
        {
            string rtn = "";
            switch (DB)
            {
                case EnumMgr.DB.Account :
                    // Throws NullReferenceException when the key was never stored, or when called
                    // outside a request because HttpContext.Current is then null.
                    rtn = HttpContext.Current.Application["Account"].ToString().Trim();
                    break;
                case EnumMgr.DB.TimeValue:
                    rtn = HttpContext.Current.Application["TimeValue"].ToString().Trim();
                    break;
                case EnumMgr.DB.TimeLog:
                    rtn = HttpContext.Current.Application["TimeLog"].ToString().Trim();
                    break;
                case EnumMgr.DB.TimeAdmin:
                    rtn = HttpContext.Current.Application["TimeAdmin"].ToString().Trim();
                    break;
                // Reached only by values outside the enum, such as (EnumMgr.DB)7, which fall back
                // to the Account string.
                default :
                    rtn = HttpContext.Current.Application["Account"].ToString().Trim();
                    break;

            }
                                            
            return rtn;
        }
    }
}
