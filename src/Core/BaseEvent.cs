/*
 * Carries an event's name, optional payload and sender. The name and payload are set only in the
 * constructor and exposed read-only, while sender is a public field any code can set.
 */
namespace Game.Core
{
    /// <summary>
    /// 基础事件
    /// 框架层基础事件类
    /// 封装了事件名、发送者、参数。
    /// 假如框架层使用的是事件管理器则必须要传递该类型的对象
    /// </summary>
    public class BaseEvent
    {
        /// <summary>发送者</summary>
        public object sender;

        /// <summary>事件名字</summary>
        protected string eventName;

        /// <summary>参数</summary>
        protected object parameters;

        /// <summary>
        /// Chains to the two-argument constructor with a null payload, so Parameters is null for
        /// events built from a name alone.
        /// </summary>
        public BaseEvent(string eventName) : this(eventName, null)
        {
        }

        public BaseEvent(string eventName, object parameters)
        {
            this.eventName = eventName;
            this.parameters = parameters;
        }

        /// 事件名
        public string EventName
        {
            get { return eventName; }
        }

        /// 参数
        public object Parameters
        {
            get { return parameters; }
        }
    }
}
