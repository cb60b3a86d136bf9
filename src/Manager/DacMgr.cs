/*
 * Binds a DbManager to the chosen database's connection string from application state.
 */
using System.Web;
using Velveria.Framework.Database;

namespace Velveria.Framework.Manager
{
    public class DacMgr : DbManager
    {
        public DacMgr(EnumMgr.DB enumDBSel)
            : base(SettingMgr.GetDBConn(enumDBSel))
        {
        }
    }
}
