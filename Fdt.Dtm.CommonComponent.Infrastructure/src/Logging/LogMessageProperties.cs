/*
 * Holds the per-instance values attached to every log entry. It copies them, together with each
 * message's thread id, timestamp and extra columns, into log4net's logical thread context under
 * suffixed keys. The instance id also names the instance's log repository. Extra columns are
 * tracked by a disposable transaction that removes them after a write, so they do not carry over
 * to later messages.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using log4net;

using Context = log4net.LogicalThreadContext;

namespace Fdt.Dtm.CommonComponent.Infrastructure.Logging
{
    public enum DtmLoggerInstanceType
    {
        DTM,
        InfoBuilder,
        FunctionUiComponent,
        StaticFunctionProvider
    }

    public sealed class LogMessageProperties
    {
        private string _InstanceId;

        private string _DtmRootPath;

        private string _DtmLogPath;

        private string _DeviceTypeName;

        private string _DtmSystemGuiLabel;

        private int? _UsetInterfaceFunctionId;


        public LogMessageProperties()
        {
            _InstanceId = null;
            _DtmRootPath = null;
            _DtmLogPath = null;
            _DeviceTypeName = null;
            _DtmSystemGuiLabel = null;
            _UsetInterfaceFunctionId = null;
        }

        /// <summary>
        /// Every key this class writes ends with this suffix, dynamic columns included; for
        /// example, a column named Port is stored as "Port - DtmCommonComponent".
        /// </summary>
        private static class PropertyName
        {
            internal const string Suffix = " - DtmCommonComponent";
            public const string DtmLogPath = "DtmLogPath" + Suffix;
            public const string InstanceId = "InstanceId" + Suffix;
            public const string DeviceTypeName = "DeviceTypeName" + Suffix;
            public const string DtmRootPath = "DtmRootPath" + Suffix;
            public const string DtmSystemGuiLabel = "DtmSystemGuiLabel" + Suffix;
            public const string UsetInterfaceFunctionId = "UsetInterfaceFunctionId" + Suffix;
            public const string MessageThreadId = "MessageThreadId" + Suffix;
            public const string MessageTimestamp = "MessageTimestamp" + Suffix;
        }

        public string InstanceId
        {
            get { return _InstanceId; }
        }

        /// <summary>
        /// Produces Type[guid], for example DTM[&lt;guid&gt;]. Until this method is called,
        /// InstanceId is null.
        /// </summary>
        public void SetInstanceId(Guid instanceId, DtmLoggerInstanceType instanceType)
        {
            _InstanceId = string.Format(CultureInfo.InvariantCulture, "{0}[{1}]", instanceType, instanceId);
        }

        /// <summary>
        /// DtmRootPath and DtmLogPath can be set only from within this assembly; LogMessageWriter
        /// fills in DtmLogPath during construction.
        /// </summary>
        public string DtmRootPath
        {
            get { return _DtmRootPath; }
            internal set { _DtmRootPath = value; }
        }

        public string DtmLogPath
        {
            get { return _DtmLogPath; }
            internal set { _DtmLogPath = value; }
        }

        public string DeviceTypeName
        {
            get { return _DeviceTypeName; }
            set { _DeviceTypeName = value; }
        }

        public int? UsetInterfaceFunctionId
        {
            get { return _UsetInterfaceFunctionId; }
            set { _UsetInterfaceFunctionId = value; }
        }

        public string DtmSystemGuiLabel
        {
            get { return _DtmSystemGuiLabel; }
            set { _DtmSystemGuiLabel = value; }
        }

        /// <summary>
        /// The fixed keys are overwritten on every call and are not removed here, so the context
        /// holds the values of the last message written on that logical thread. A transaction is
        /// required whenever the message has dynamic columns; each column name is registered in it
        /// before its value is stored.
        /// </summary>
        internal void SetToLoggerContext(LogMessage message, LogMessageDynamicPropertiesTransaction transaction = null)
        {
            Context.Properties[PropertyName.DeviceTypeName] = _DeviceTypeName;
            Context.Properties[PropertyName.DtmLogPath] = _DtmLogPath;
            Context.Properties[PropertyName.InstanceId] = _InstanceId;
            Context.Properties[PropertyName.DtmRootPath] = _DtmRootPath;
            Context.Properties[PropertyName.DtmSystemGuiLabel] = _DtmSystemGuiLabel;
            Context.Properties[PropertyName.UsetInterfaceFunctionId] = _UsetInterfaceFunctionId;
            Context.Properties[PropertyName.MessageThreadId] = message.ManagedThreadId;
            Context.Properties[PropertyName.MessageTimestamp] = message.Timestamp;

            if (message.DynamicColumns != null)
            {
                foreach (var pair in message.DynamicColumns)
                {
                    var columnName = pair.Key + PropertyName.Suffix;

                    transaction.AddDynamicProperty(columnName);

                    Context.Properties[columnName] = pair.Value;
                }
            }
        }

        public static LogMessageDynamicPropertiesTransaction NewTransaction()
        {
            return new LogMessageDynamicPropertiesTransaction();
        }

        /// <summary>
        /// Collects the context keys added for one message; Dispose removes exactly those keys and
        /// leaves the fixed keys in place. Write uses one transaction per message inside a using
        /// block.
        /// </summary>
        public sealed class LogMessageDynamicPropertiesTransaction : IDisposable
        {
            private readonly List<string> _DynamicProperties;

            public LogMessageDynamicPropertiesTransaction()
            {
                _DynamicProperties = new List<string>();
            }

            public void AddDynamicProperty(string propertyName)
            {
                _DynamicProperties.Add(propertyName);
            }

            public void Dispose()
            {
                foreach (var dynamicProperty in _DynamicProperties)
                {
                    Context.Properties.Remove(dynamicProperty);
                }
            }
        }
    }
}
