namespace DataProvider {
    using System.Security;

    /// <summary>
    /// 内置表值函数 ExecSP 或 NativeQuery 的元数据获取类的基类.
    /// </summary>
    internal abstract class ProcedureExecutorBase {
        /// <summary>
        /// 连接设置.
        /// </summary>
        protected internal ConnectionContext connection;

        /// <summary>
        /// 参数值列表.
        /// </summary>
        protected internal TypedValueList parameters;

        /// <summary>
        /// 表值函数所在的命令上下文.
        /// </summary>
        protected internal NamedItem commandContext;

        /// <summary>
        /// 构造函数.
        /// </summary>
        /// <param name="connSettings">连接配置.</param>
        public ProcedureExecutorBase(ConnectionContext connSettings) {
            connection = connSettings;
        }

        /// <summary>
        /// 设置参数值列表.
        /// </summary>
        /// <param name="values">参数值列表.</param>
        public void SetParameters(TypedValueList values) {
            parameters = values;
        }

        /// <summary>
        /// 设置命令上下文.
        /// </summary>
        /// <param name="context">命令上下文.</param>
        public void SetCommandContext(NamedItem context) {
            this.commandContext = context;
        }

        /// <summary>
        /// 获取表值函数的元数据.
        /// </summary>
        /// <param name="schemaType">元数据类型.</param>
        /// <returns>表值函数的元数据.</returns>
        public abstract ResultSet ExecuteCommand(int schemaType);
    }
}
