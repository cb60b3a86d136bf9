using System.Configuration;

namespace Velveria.Framework.Manager
{
    /// <summary>
    /// category : 전역 상수 사용
    /// 각종 설정값을 config파일에서 읽어온다.
    /// filename : ConstantMgr.cs
    /// </summary>
    public class ConstantMgr
    {
        /// <summary>
        /// All members are static; an instance carries no state.
        /// </summary>
        public ConstantMgr()
        { }

        /// <summary>
        /// 서비스코드
        /// </summary>
        public static readonly string SERVICE_CODE = ConfigurationManager.AppSettings["ServiceCode"];
        /// <summary>
        /// 인증 쿠키 명칭
        /// </summary>
        public static readonly string AUTH_COOKIE_NAME = ConfigurationManager.AppSettings["AuthCookiName"];
        ///// <summary>
        ///// 웹서버 주소
        ///// </summary>
        public static readonly string TOP_DOMAIN = ConfigurationManager.AppSettings["TopDomain"];
        ///// <summary>
        ///// 파일 확장자 : gif|jpg|png|bmp
        ///// </summary>
        public static readonly string IMAGE_FILE_EXT = ConfigurationManager.AppSettings["ImageFileExt"];
        ///// <summary>
        ///// 파일 확장자 : doc|docx|xls|xlsx
        ///// </summary>
        public static readonly string FILE_EXT = ConfigurationManager.AppSettings["FileExt"];
        /// <summary>
        /// These fields are read once, when the type is first used, so later config changes need an
        /// application restart. A missing key leaves its field null.
        /// </summary>
        public static readonly string ERROR_PATH = ConfigurationManager.AppSettings["ErrorPath"];
        public static readonly string ERROR_PAGE_URL = ConfigurationManager.AppSettings["ErrorPageUrl"];
        public static readonly string MAIL_TEMPLETE_URL = ConfigurationManager.AppSettings["MailTempleteUrl"];
    }
}
