namespace LordaVia.Common
{
    /// <summary>
    /// 许可证类型
    /// </summary>
    public enum LicenseType
    {
        Free
    }
}
