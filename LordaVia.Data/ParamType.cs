/*
 * Declares a six-member enum whose values default to zero through five.
 */
namespace LordaVia.Data
{
    /// <summary>
    /// 参数类型枚举
    /// </summary>
    public  enum ParamType
    {
        And,
        Or,
        In,
        Out,
        OrderBy,
        /// <summary>
        /// None is last, so its underlying value is 5.
        /// </summary>
        None
    }
}
