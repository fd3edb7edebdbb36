/*
 * Holds two shared static strings, both starting empty, that any code can read or overwrite; the
 * constructor does nothing.
 */
using System.Data.SqlClient;
namespace RennoDor
{
    public class StaticGlobal
    {
        public StaticGlobal()
        {

        }

        /// <summary>
        /// Post调用接口后返回的系统异常信息
        /// </summary>
        public static string SYSERROR = "";

        /// <summary>
        /// Post调用接口后返回的系统成功信息
        /// </summary>
        public static string SYSSUCCESS = "";
    }
}
