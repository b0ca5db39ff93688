using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Threading.Tasks;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Core;
using Fdt.Dtm.DataAccess;
using Fdt.Frame.Storage;
using Xunit;

namespace Fdt.Dtm.CommonComponent.Tests
{
    /// <summary>
    /// A part that a test hands to the framework in place of a DTM's (or the frame's) own: it stands for any interface,
    /// records each call with its arguments and answers from its table. A Begin... call not in the table completes on
    /// a pool thread and calls back; any other call not in the table goes to the target if one is given, else answers
    /// the default value.
    /// </summary>
    internal sealed class Part : RealProxy, IEnumerable
    {
        public readonly List<string> Calls = new List<string>();
        private readonly Dictionary<string, Func<object[], object>> _Answers = new Dictionary<string, Func<object[], object>>();
        private readonly object _Target;

        public Part(Type type, object target = null) : base(type) { _Target = target; }

        public void Add(string method, Func<object[], object> answer) { _Answers[method] = answer; }
        public void Add(string method, object result) { _Answers[method] = args => result; }
        public T As<T>() { return (T)GetTransparentProxy(); }
        IEnumerator IEnumerable.GetEnumerator() { return Calls.GetEnumerator(); }

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            var method = (MethodInfo)call.MethodBase;
            Func<object[], object> answer;
            object result = null;
            try
            {
                if (method.DeclaringType == typeof(object))
                    result = method.Name == "GetHashCode" ? RuntimeHelpers.GetHashCode(this) : method.Name == "Equals" ? (object)ReferenceEquals(call.Args[0], GetTransparentProxy()) : GetType().Name;
                else
                {
                    lock (Calls)
                        Calls.Add(method.Name + "(" + string.Join(",", call.Args.Where(a => !(a is Delegate) && a != null)) + ")");
                    if (_Answers.TryGetValue(method.Name, out answer))
                        result = answer(call.Args);
                    else if (method.Name.StartsWith("Begin") && method.ReturnType == typeof(IAsyncResult))
                    {
                        var done = Task.FromResult<object>(null);
                        var callback = call.Args.OfType<AsyncCallback>().FirstOrDefault();
                        if (callback != null)
                            ThreadPool.QueueUserWorkItem(state => callback(done));
                        result = done;
                    }
                    else if (_Target != null)
                        result = method.Invoke(_Target, call.Args);
                    else if (method.ReturnType.IsValueType && method.ReturnType != typeof(void))
                        result = Activator.CreateInstance(method.ReturnType);
                }
            }
            catch (Exception e)
            {
                return new ReturnMessage(e is TargetInvocationException ? e.InnerException : e, call);
            }
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }

    /// <summary>
    /// The FDT sub-interfaces that DtmMain (008) offers a frame, called as a frame calls them, with the parts a DTM would
    /// hand in supplied by the test.
    /// </summary>
    public class FdtInterfacesTests
    {
        private static readonly Guid TypeId = new Guid("{5C0E7E57-0000-4000-8000-000000000011}");

        private static readonly TypeConfiguration DeviceType = new DeviceTypeConfiguration(DeviceTypeCategory.Device,
            new IdentityInfo(TypeId.ToString("B"), "Interfaces test device", "Test"), new DatasetFormatId("{5C0E7E57-0000-4000-8000-000000000012}"),
            Fdt.Telralor.TelralorFskInfo.CreateBusCategory(BusCategory.CategoryType.Required), CommunicationCapability.ActiveDevice,
            new DeviceClassification(DeviceClassification.ClassificationId.Sensor));

        /// <summary>A device model with the parts that an active device must offer; a test adds or replaces parts.</summary>
        private static Part Model(params object[] parts)
        {
            var model = new Part(typeof(IDeviceModel));
            foreach (var type in new[] { typeof(IInstanceData), typeof(IReporting), typeof(Network.IPorts), typeof(IHardwareInformation) })
                model.Add("get_" + type.Name.Substring(1), new Part(type).GetTransparentProxy());
            for (int i = 0; i < parts.Length; i += 2)
                model.Add("get_" + parts[i], parts[i + 1] is Part ? ((Part)parts[i + 1]).GetTransparentProxy() : parts[i + 1]);
            return model;
        }

        /// <summary>Creates DtmMain with the device model and initializes it with a new dataset up to the running state.</summary>
        private static DtmMain Run(Part model, IDataset dataset = null)
        {
            var configuration = new Part(typeof(IDtmConfiguration))
            {
                { "get_DtmIdentity", new IdentityInfo("{5C0E7E57-0000-4000-8000-000000000010}", "Interfaces test DTM", "Test") },
                { "get_CompatibleDatasetFormats", new List<CompatibleDatasetFormat>() },
                { "GetDeviceTypes", new List<TypeConfiguration> { DeviceType } },
                { "GetDeviceType", DeviceType },
            };
            var dtm = new DtmMain(null, null, model.As<IDeviceModel>(), configuration.As<IDtmConfiguration>(), new Version(1, 0),
                new Part(typeof(InfoBuilder.ResourceLoader.IDtmResourceLoader)).As<InfoBuilder.ResourceLoader.IDtmResourceLoader>());
            dtm.Init(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "FDT", "DTMs", "Test")).FullName, null, Guid.NewGuid(), new UserInfo(), new CoreTestFrame());
            dtm.InitData(TypeId, dataset ?? new CoreTestDataset());
            dtm.EndConfiguration(dtm.BeginConfiguration(null, null, null));
            dtm.Run();
            return dtm;
        }

        private static void Release(DtmMain dtm)
        {
            dtm.EndRelease(dtm.BeginRelease(false, null, null, null));
        }

        [Fact]
        public void InstanceDataReadAndWriteReachTheDeviceModelsPart()
        {
            var read = new FdtList<ResponseInfo> { new ResponseInfo() };
            var written = new FdtList<ResponseInfo> { new ResponseInfo() };
            var part = new Part(typeof(IInstanceData)) { { "EndRead", read }, { "EndWrite", written } };
            var dtm = Run(Model("InstanceData", part));

            var readRequests = new FdtList<ReadRequest> { new ReadRequest() };
            var writeRequests = new FdtList<WriteRequest> { new WriteRequest() };
            var instanceData = dtm.InstanceData;
            Assert.Same(read, instanceData.EndRead(instanceData.BeginRead(readRequests, null, null, null)));
            Assert.Same(written, instanceData.EndWrite(instanceData.BeginWrite(writeRequests, null, null, null)));
            Assert.Contains("BeginRead(" + readRequests + ")", part.Calls);

            Release(dtm);
        }
    }
}
