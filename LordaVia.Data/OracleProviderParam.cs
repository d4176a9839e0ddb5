/*
 * Adds input-parameter helpers to OracleProvider. Both pass through that class's MakeParam, one
 * with a given name and value and one with a property's name and the value read from an entity.
 */
using System.Data.Common;
using System.Reflection;

namespace LordaVia.Data
{
    /// <summary>
    /// Oracle数据库操作对象：输入参数
    /// </summary>
    partial class OracleProvider
    {
        /// <summary>
        /// 创建输入参数
        /// </summary>
        public DbParameter MakeInParam(string ParamName, object Value)
        {
            return MakeParam(ParamName, Value);
        }

        /// <summary>
        /// 以实体属性的名称和值创建输入参数
        /// </summary>
        public DbParameter MakeInParam<T>(PropertyInfo prop, T obj)
        {
            // The parameter name is the property name, not any ColName from AttrInfo. A null obj
            // for an instance property makes reflection throw TargetException.
            return MakeParam(prop.Name, prop.GetValue(obj, null));
        }
    }
}
