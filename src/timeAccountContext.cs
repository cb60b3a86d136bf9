/*
 * An Entity Framework context that declares no entity sets or setup.
 */
using System.Data.Entity;
using Velveria.Framework.Entities;

namespace Velveria.Framework
{
   public class timeAccountContext: DbContext
   {
       public timeAccountContext()
       {

       }
   }
}
