/*
 * Serves the static description of a device driver to a host application through several
 * interfaces, all implemented by one sealed partial class. The constructor builds a logger, a
 * thread-pool operation scheduler and a state machine that starts in Created. Init then loads the
 * driver's custom code into an information provider and an assembly provider, moving the machine
 * to Initialized. Every information call runs as an AccessInformation transition, which is
 * configured only for Initialized, and then delegates to one of the two providers. Each public
 * call is framed by entry and exit log records that carry any thrown exception, and Dispose ends
 * with closing the logger.
 */
namespace Fdt.Dtm.CommonComponent.InfoBuilder
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;
    using Fdt.Dtm.CommonComponent.InfoBuilder.ResourceLoader;
    using Fdt.Dtm.CommonComponent.Infrastructure;
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
    using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
    using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
    using Fdt.Dtm.Functions;

    /// <summary>
    /// This class provides the implementation of the specific part (Information) of a DTM.
    /// </summary>
    public sealed partial class DtmInfoBuilder : IDtmInfoBuilder, IDtmInformation, IStaticFunctionInformation, IDtmAssemblyInfo, IDtmInfoBuilder2
    {
        #region Member Variables

        /// <summary>
        /// Used whenever a null or empty manifest file name is supplied, which includes every
        /// instance made through the public constructor.
        /// </summary>
        private const string DefaultManifestFileName = "DtmConfiguration.manifest";

        /// <summary>
        /// Handed to the custom code loader during Init; after construction it is never null or
        /// empty.
        /// </summary>
        private readonly string _ManifestFileName;
        /// <summary>
        /// Runs the asynchronous GetSupportedTypes operations off the caller's thread;
        /// ReleaseDtmResources calls WaitAll on it.
        /// </summary>
        private readonly DtmOperationThreadPoolScheduler _DtmOperationScheduler;
        /// <summary>
        /// Shared by the call loggers, the state machine, progress reporting and the providers. It
        /// is bound to a root path and trace only in InitializeCore and is closed as the last step
        /// of Dispose.
        /// </summary>
        private readonly DtmLogger _Logger;
        #endregion
        #region Construction

        /// <summary>
        /// Initializes a new instance of the DtmInfoBuilder class.
        /// </summary>
        public DtmInfoBuilder()
            : this(null, null, null, null, null, null)
        {
        }

        /// <summary>
        /// Every parameter is optional. Null keeps the default manifest name and log writer, while
        /// the other values are stored and passed on unchanged to the providers during Init. The
        /// public constructor is this one called with all nulls.
        /// </summary>
        internal DtmInfoBuilder(string testManifestFileName, DtmConfigurationManifest testDtmConfigurationManifest = null, IDtmConfiguration testDtmConfiguration = null, Version testConfigurationAssemblyVersion = null, IDtmResourceLoader testDtmResourceLoader = null, ILogMessageWriter testLogMessageWriter = null)
        {
            // Stored before anything else because InitializeCore reads these properties later,
            // long after construction.
            TestDtmConfigurationManifest = testDtmConfigurationManifest;
            TestDtmConfiguration = testDtmConfiguration;
            TestConfigurationAssemblyVersion = testConfigurationAssemblyVersion;
            TestDtmResourceLoader = testDtmResourceLoader;
            TestLogMessageWriter = testLogMessageWriter;

            _ManifestFileName = testManifestFileName;
            // Both null and an empty string select the default name, so the loader is never given
            // an empty file name.
            if (string.IsNullOrEmpty(_ManifestFileName))
            {
                _ManifestFileName = DefaultManifestFileName;
            }

            // A supplied writer is the only way to redirect the logger's output; otherwise the
            // parameterless logger constructor is used.
            if (TestLogMessageWriter != null)
            {
                _Logger = new DtmLogger(TestLogMessageWriter);
            }
            else
            {
                _Logger = new DtmLogger();
            }

            // One scheduler per builder, so ReleaseDtmResources only waits for this builder's own
            // operations.
            _DtmOperationScheduler = new DtmOperationThreadPoolScheduler();

            // Stays null until InitializeCore succeeds. Information calls reach it only through
            // AccessInformation, which is configured only for the Initialized state that Init
            // reaches.
            _DtmInformationProvider = null;

            // Must stay after the logger is assigned, since the state machine is created with
            // _Logger as its logger.
            CreateStateMachine();
        }

        /// <summary>
        /// Finalizes an instance of the DtmInfoBuilder class.
        /// </summary>
        ~DtmInfoBuilder()
        {
            // With false, Dispose does nothing, so no managed member is touched from the finalizer
            // thread.
            Dispose(false);
        }

        #endregion

        /// <summary>
        /// Releases all resources used by this DtmInfoBuilder.
        /// </summary>
        [CallCanBeReentrant(EntryReentrancy = true, ExitReentrancy = false)]
        public void Dispose()
        {
            Dispose(true);

            // Take this object off the finalization queue and prevent finalization code for 
            // this object from executing a second time.
            GC.SuppressFinalize(this);
        }

        [CallCanBeReentrant(EntryReentrancy = true, ExitReentrancy = false)]
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The Dispose signal is configured only in the Initialized state, where it moves
                // the machine to Disposed. The machine is released only after this transition.
                _StateMachine.DoTransition(DtmInfoBuilderSignal.Dispose);
                _StateMachine.Release();

                // Closed last because the state machine was given this logger in
                // CreateStateMachine and may log during the transition and release above.
                _Logger.Close();
            }
        }

        #region IDtmInfoBuilder Members

        /// <summary>
        /// Initializes the DTM object. Doesn´t recursively initialize the children and doesn´t generate the child DTM objects.
        /// </summary>
        /// <param name="dtmRootPath">Full qualified path of the DTMs root-folder.</param>
        /// <param name="dtmInitData">Arbitrary data of type XML. See FDT specification for details.</param>
        /// <param name="trace">Message tracer object for logging within the DTM.</param>
        [FdtApiMethod(IDSFD = "FDT-DTM-INFObuilder-API-13.1-MS", ReferenceType = ReferenceType.Type, Reentrance = Reentrance.NotReentrant)]
        [CallCanBeReentrant(EntryReentrancy = false, ExitReentrancy = false)]
        public void Init(string dtmRootPath, string dtmInitData, Fdt.Frame.ITrace trace)
        {
            // Every public call follows one pattern. It opens a call logger under a fresh signal
            // identifier and records Entry, then runs the body as a state machine transition. In
            // finally it records Exit with the caught exception or null. The catch only remembers
            // the exception and rethrows it with its original stack.
            CallLogger.SynchronousCallLogger synchronousCall = _Logger.LogFdtCall.Synchronous(CallDirection.Enter, RuntimeIdentifierFactory.CreateSignalIdentifier(), "Fdt.Dtm.IDtmInfoBuilder.Init");
            synchronousCall.Entry();
            Exception callingException = null;

            try
            {
                // InitializeCore runs as the action of the Initialize transition, which is
                // configured only in Created. A second Init, or an Init after Dispose, is
                // therefore handled by the state machine instead of loading the custom code again.
                _StateMachine.DoTransition(DtmInfoBuilderSignal.Initialize, state => InitializeCore(dtmRootPath, dtmInitData, trace));
            }
            catch (Exception exc)
            {
                callingException = exc;
                throw;
            }
            finally
            {
                synchronousCall.Exit(callingException);
            }
        }

        #endregion

        #region IStaticFunctionInformation Members

        /// <summary>
        /// Provides access to the static functions of the DTM.
        /// </summary>
        public IStaticFunctionInformation StaticFunctions
        {
            [FdtApiMethod(IDSFD = "FDT-DTM-INFObuilder-API-13.24-MS", ReferenceType = ReferenceType.Property)]
            [CallCanBeReentrant]
            get
            {
                CallLogger.SynchronousCallLogger synchronousCall = _Logger.LogFdtCall.Synchronous(CallDirection.Enter, RuntimeIdentifierFactory.CreateSignalIdentifier(), "Fdt.Dtm.IDtmInfoBuilder.StaticFunctions.Get");
                synchronousCall.Entry();
                Exception callingException = null;

                try
                {
                    // Returns this builder as the static function interface when the provider
                    // reports static functions, and null otherwise. Callers must check for null
                    // before calling GetStaticFunctions.
                    return _StateMachine.DoTransition(DtmInfoBuilderSignal.AccessInformation, () =>
                        {
                            if (!_DtmInformationProvider.IsStaticFunctionAvailable)
                            {
                                return null;
                            }

                            return this;
                        });
                }
                catch (Exception exc)
                {
                    callingException = exc;
                    throw;
                }
                finally
                {
                    synchronousCall.Exit(callingException);
                }
            }
        }

        #endregion

        #region IDtmAssemblyInfo Members

        /// <summary>
        /// Hands out this same object with no logging and no state check, so it works in any state.
        /// The methods called on the result still go through the AccessInformation transition.
        /// </summary>
        IDtmAssemblyInfo IDtmInfoBuilder2.DtmAssemblyInfo
        {
            [FdtApiMethod(IDSFD = "FDT-DTM-INFObuilder-API-13-4-MS", ReferenceType = ReferenceType.Property)]
            [CallCanBeReentrant]
            get
            {
                return this;
            }
        }

        #endregion

        #region IDtmInformation Members

        /// <summary>
        /// Provides DTM information.
        /// </summary>
        /// <returns>A DtmInfo instance.</returns>
        [FdtApiMethod(IDSFD = "FDT-DTM-INFObuilder-API-13.8-MS", ReferenceType = ReferenceType.Method, Reentrance = Reentrance.NotReentrant)]
        [CallCanBeReentrant]
        public DtmInfo GetDtmInfo()
        {
            CallLogger.SynchronousCallLogger synchronousCall = _Logger.LogFdtCall.Synchronous(CallDirection.Enter, RuntimeIdentifierFactory.CreateSignalIdentifier(), "Fdt.Dtm.IDtmInformation.GetDtmInfo");
            synchronousCall.Entry();
            Exception callingException = null;

            try
            {
                // Answered synchronously by the information provider built in InitializeCore.
                return _StateMachine.DoTransition(DtmInfoBuilderSignal.AccessInformation, () => _DtmInformationProvider.GetDtmInfo());
            }
            catch (Exception exc)
            {
                callingException = exc;
                throw;
            }
            finally
            {
                synchronousCall.Exit(callingException);
            }
        }

        /// <summary>
        /// Retrieves information about the device types supported by this DTM.
        /// </summary>
        /// <param name="progress">A ProgressCallback object.</param>
        /// <param name="callback">The AsyncCallback delegate.</param>
        /// <param name="asyncState">An optional asynchronous state object which is associated with this IDtmInformation BeginGetSupportedTypes asynchronous operation.</param>
        /// <returns>The BeginGetSupportedTypes IAsyncResult.</returns>
        [FdtApiMethod(IDSFD = "FDT-DTM-INFObuilder-API-13.3-MS", ReferenceType = ReferenceType.Method, Reentrance = Reentrance.NotReentrant)]
        [CallCanBeReentrant]
        public IAsyncResult BeginGetSupportedTypes(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // One identifier is shared by the Begin log records, the completion callback log
            // records and the operation itself. EndGetSupportedTypes can then log under the same
            // identifier, so all records of one operation can be matched.
            RuntimeIdentifier runtimeIdentifier = RuntimeIdentifierFactory.CreateSignalIdentifier();
            CallLogger.AsynchronousCallLogger asynchronousCall = _Logger.LogFdtCall.Asynchronous(CallDirection.Enter, runtimeIdentifier, "Fdt.Dtm.IDtmInformation.BeginGetSupportedTypes");
            asynchronousCall.EntryBegin();
            Exception callingException = null;

            try
            {
                // The state check sits inside the operation body, so it happens when the scheduler
                // runs the operation, not during this call. Even before Init, this method returns
                // an IAsyncResult, and the transition is attempted inside the operation.
                DtmOperationWithId<FdtList<TypeInfo>> asyncOperation = new DtmOperationWithId<FdtList<TypeInfo>>(
                    "GetSupportedTypes",
                    (o) => _StateMachine.DoTransition(DtmInfoBuilderSignal.AccessInformation, state =>
                        {
                            // Binds the host's progress callback and asyncState to SendProgress
                            // for this one operation; the provider receives only the resulting
                            // ProgressCallback.
                            OperationProgress t = new OperationProgress(
                                logger: _Logger,
                                operationIdentifier: RuntimeIdentifierFactory.CreateIdentifier(),
                                operationName: "DtmInfoBuilder.IDtmInformation.BeginGetSupportedTypes",
                                processProgressAction: SendProgress,
                                fdtProgressCallback: progress,
                                fdtAsyncState: asyncState);

                            try
                            {
                                // Read information from the DTM specific code module
                                FdtList<TypeInfo> x = _DtmInformationProvider.GetSupportedTypes(t.ProgressCallback);
                                // Runs before the list is returned, so anything it throws replaces
                                // the result of the operation.
                                _DtmInformationProvider.DtmResourceLoader.ValidateDtmResources(x);
                                return x;
                            }
                            finally
                            {
                                // Closed in finally so progress reporting ends whether the
                                // provider call and the validation succeed or throw.
                                t.Close();
                            }
                        }),
                    (ar) =>
                    {
                        // With no host callback, nothing is invoked and no completion records are
                        // written.
                        if (callback != null)
                        {
                            CallLogger.AsynchronousCallbackCallLogger asynchronousCallbackCall = _Logger.LogFdtCall.AsynchronousCallback(CallDirection.Exit, runtimeIdentifier, "Fdt.Dtm.IDtmInformation.BeginGetSupportedTypes");
                            asynchronousCallbackCall.Entry();
                            Exception callbackException = null;

                            try
                            {
                                // An exception from the host callback is recorded in the
                                // callback's exit log and then rethrown to whatever invoked the
                                // completion delegate.
                                callback.Invoke(ar);
                            }
                            catch (Exception exc)
                            {
                                callbackException = exc;
                                throw;
                            }
                            finally
                            {
                                asynchronousCallbackCall.Exit(callbackException);
                            }
                        }
                    },
                    asyncState) { RuntimeIdentifier = runtimeIdentifier };
                // Handing the operation to this builder's scheduler makes it one of the operations
                // that ReleaseDtmResources waits on.
                asyncOperation.Start(_DtmOperationScheduler);

                // The operation object itself serves as the IAsyncResult; EndGetSupportedTypes
                // needs this same object back to find the result and the identifier.
                return asyncOperation;
            }
            catch (Exception exc)
            {
                callingException = exc;
                throw;
            }
            finally
            {
                asynchronousCall.ExitBegin(callingException);
            }
        }

        /// <summary>
        /// Returns information about the supported device types.
        /// </summary>
        /// <param name="asyncResult">The IAsyncResult implementation returned by the corresponding BeginGetSupportedTypes call.</param>
        /// <returns>FdtList of TypeInfo instances containing the returned type identifiers.</returns>
        [FdtApiMethod(IDSFD = "FDT-DTM-INFObuilder-API-13.4-MS", ReferenceType = ReferenceType.Method, Reentrance = Reentrance.NotReentrant)]
        [CallCanBeReentrant]
        public FdtList<TypeInfo> EndGetSupportedTypes(IAsyncResult asyncResult)
        {
            Exception callingException = null;
            CallLogger.AsynchronousCallLogger asynchronousCall = null;

            try
            {
                // Any other IAsyncResult, including null, fails the cast. It carries no stored
                // identifier, so that call is logged under a fresh one.
                DtmOperationWithId<FdtList<TypeInfo>> asyncOperation = asyncResult as DtmOperationWithId<FdtList<TypeInfo>>;
                if (asyncOperation == null)
                {
                    asynchronousCall = _Logger.LogFdtCall.Asynchronous(CallDirection.Enter, RuntimeIdentifierFactory.CreateSignalIdentifier(), "Fdt.Dtm.IDtmInformation.EndGetSupportedTypes");
                    asynchronousCall.EntryEnd();

                    // The entry record was written just above, so the outer finally can still
                    // write a matching exit record with this exception.
                    throw ExceptionFactory.FdtInvalidReferenceException(this, _Logger, "Invalid asyncResult was specified.");
                }

                asynchronousCall = _Logger.LogFdtCall.Asynchronous(CallDirection.Enter, asyncOperation.RuntimeIdentifier, "Fdt.Dtm.IDtmInformation.EndGetSupportedTypes");
                asynchronousCall.EntryEnd();

                try
                {
                    return asyncOperation.GetResult();
                }
                catch (FdtException exc)
                {
                    // FDT exceptions from the operation are logged as errors and rethrown
                    // unchanged.
                    _Logger.LogError(this, exc, "The GetSupportedTypes call failed.");

                    throw;
                }
                catch (Exception exc)
                {
                    // Any other exception is wrapped in an FDT operation failed exception, so
                    // failures from GetResult reach the caller as FDT exceptions.
                    throw ExceptionFactory.FdtOperationFailedException(this, _Logger, exc, "The GetSupportedTypes call failed.");
                }
                finally
                {
                    // Disposed on every path, after a result or after either kind of failure.
                    asyncOperation.Dispose();
                }
            }
            catch (Exception exc)
            {
                callingException = exc;
                throw;
            }
            finally
            {
                // Whichever logger was opened, fresh or under the operation's identifier, records
                // the exit here with the final exception, including a wrapped one.
                asynchronousCall.ExitEnd(callingException, false, false);
            }
        }

        /// <summary>
        /// Retrieves information about TypeId, DeviceId, RevisionId and HardwareRevisionId of the specified device type and bus category combination.
        /// </summary>
        /// <param name="typeId">Identifies the device type.</param>
        /// <param name="busCategory">One of BusCategory enumeration values.</param>
        /// <returns>An FdtList of DeviceId instances.</returns>
        [FdtApiMethod(IDSFD = "FDT-DTM-INFObuilder-API-13.6-MS", ReferenceType = ReferenceType.Method, Reentrance = Reentrance.NotReentrant)]
        [CallCanBeReentrant]
        public FdtList<DeviceIdentInfo> GetDeviceIdentInfo(System.Guid typeId, BusCategory busCategory)
        {
            CallLogger.SynchronousCallLogger synchronousCall = _Logger.LogFdtCall.Synchronous(CallDirection.Enter, RuntimeIdentifierFactory.CreateSignalIdentifier(), "Fdt.Dtm.IDtmInformation.GetDeviceIdentInfo");
            synchronousCall.Entry();
            Exception callingException = null;

            try
            {
                // Both arguments are passed unchanged to the information provider, which builds
                // the list.
                return _StateMachine.DoTransition(DtmInfoBuilderSignal.AccessInformation, () => _DtmInformationProvider.GetDeviceIdentInfo(typeId, busCategory));
            }
            catch (Exception exc)
            {
                callingException = exc;
                throw;
            }
            finally
            {
                synchronousCall.Exit(callingException);
            }
        }

        /// <summary>
        /// Gets a FDT icon.
        /// </summary>
        /// <param name="id">Identifier string of the Icon.</param>
        /// <returns>An Icon instance.</returns>
        [FdtApiMethod(IDSFD = "", ReferenceType = ReferenceType.Method, Reentrance = Reentrance.NotReentrant)]
        [CallCanBeReentrant]
        public Icon GetFdtIcon(string id)
        {
            CallLogger.SynchronousCallLogger synchronousCall = _Logger.LogFdtCall.Synchronous(CallDirection.Enter, RuntimeIdentifierFactory.CreateSignalIdentifier(), "Fdt.Dtm.IDtmInformation.GetFdtIcon");
            synchronousCall.Entry();
            Exception callingException = null;

            try
            {
                // The id is passed unchanged to the information provider, which decides how an
                // unknown id is answered.
                return _StateMachine.DoTransition(DtmInfoBuilderSignal.AccessInformation, () => _DtmInformationProvider.GetFdtIcon(id));
            }
            catch (Exception exc)
            {
                callingException = exc;
                throw;
            }
            finally
            {
                synchronousCall.Exit(callingException);
            }
        }

        /// <summary>
        /// Gets a FDT image.
        /// </summary>
        /// <param name="id">Identifier string of the Bitmap.</param>
        /// <returns>A Bitmap instance.</returns>
        [FdtApiMethod(IDSFD = "", ReferenceType = ReferenceType.Method, Reentrance = Reentrance.NotReentrant)]
        [CallCanBeReentrant]
        public Bitmap GetFdtBitmap(string id)
        {
            CallLogger.SynchronousCallLogger synchronousCall = _Logger.LogFdtCall.Synchronous(CallDirection.Enter, RuntimeIdentifierFactory.CreateSignalIdentifier(), "Fdt.Dtm.IDtmInformation.GetFdtBitmap");
            synchronousCall.Entry();
            Exception callingException = null;

            try
            {
                // Same path as GetFdtIcon, returning a bitmap instead of an icon.
                return _StateMachine.DoTransition(DtmInfoBuilderSignal.AccessInformation, () => _DtmInformationProvider.GetFdtBitmap(id));
            }
            catch (Exception exc)
            {
                callingException = exc;
                throw;
            }
            finally
            {
                synchronousCall.Exit(callingException);
            }
        }

        #endregion

        #region IStaticFunctionInformation Members

        /// <summary>
        /// Queries all static functions of a specific device type.
        /// </summary>
        /// <param name="type">Information about one device type supported by the DTM.</param>
        /// <returns>The static function container.</returns>
        [FdtApiMethod(IDSFD = "FDT-DTM-INFObuilder-API-13.26-MS", ReferenceType = ReferenceType.Method, Reentrance = Reentrance.NotReentrant)]
        [CallCanBeReentrant]
        Fdt.Dtm.Functions.StaticFunctionInfo IStaticFunctionInformation.GetStaticFunctions(TypeInfo type)
        {
            CallLogger.SynchronousCallLogger synchronousCall = _Logger.LogFdtCall.Synchronous(CallDirection.Enter, RuntimeIdentifierFactory.CreateSignalIdentifier(), "Fdt.Dtm.Functions.IStaticFunctionInformation.GetStaticFunctions");
            synchronousCall.Entry();
            Exception callingException = null;

            try
            {
                return _StateMachine.DoTransition(DtmInfoBuilderSignal.AccessInformation,
                    () =>
                    {
                        // The StaticFunctions property returns null in this case, but a direct
                        // call here fails with an FDT operation failed exception instead.
                        if (!_DtmInformationProvider.IsStaticFunctionAvailable)
                        {
                            throw ExceptionFactory.FdtOperationFailedException(
                                this,
                                _Logger,
                                "The IStaticFunctionInformation.GetStaticFunctions call failed since static functions are not supported by Custom Code.");
                        }
                        return _DtmInformationProvider.GetStaticFunctions2(type);
                    });
            }
            catch (Exception exc)
            {
                callingException = exc;
                throw;
            }
            finally
            {
                synchronousCall.Exit(callingException);
            }
        }
        #endregion

        #region IDtmAssemblyInfo Members

        /// <summary>
        /// This method retrieves all core assemblies available in a DTM's root-folder. 
        /// The retrieved assemblies represent the .Net Assembly of the DTM or one of its referenecs. 
        /// They are supposed to be consumed by a management system for deployment purposes.
        /// </summary>
        /// <returns>
        /// An FdtList of AssemblyInfo instances.
        /// </returns>
        [FdtApiMethod(IDSFD = "FDT-DTM-INFObuilder-API-13.5-MS", ReferenceType = ReferenceType.Method)]
        [CallCanBeReentrant]
        FdtList<Fdt.Deployment.AssemblyInfo> IDtmAssemblyInfo.GetCoreAssemblies()
        {
            CallLogger.SynchronousCallLogger synchronousCall = _Logger.LogFdtCall.Synchronous(CallDirection.Enter, RuntimeIdentifierFactory.CreateSignalIdentifier(), "Fdt.Dtm.IDtmAssemblyInfo.GetCoreAssemblies");
            synchronousCall.Entry();
            Exception callingException = null;

            try
            {
                // Answered by the assembly provider, which InitializeCore builds from the
                // information provider's manifest.
                return _StateMachine.DoTransition(DtmInfoBuilderSignal.AccessInformation, () => _DtmAssemblyInformationProvider.GetCoreAssemblies());
            }
            catch (Exception exc)
            {
                callingException = exc;
                throw;
            }
            finally
            {
                synchronousCall.Exit(callingException);
            }
        }

        /// <summary>
        /// This method retrieves all static function assemblies available in a DTM's root-folder. 
        /// They are supposed to be consumed by a management system for deployment purposes.
        /// </summary>
        /// <returns>
        /// An FdtList of AssemblyInfo instances.
        /// </returns>
        [FdtApiMethod(IDSFD = "FDT-DTM-INFObuilder-API-13.6-MS", ReferenceType = ReferenceType.Method)]
        [CallCanBeReentrant]
        FdtList<Fdt.Deployment.AssemblyInfo> IDtmAssemblyInfo.GetStaticFunctionAssemblies()
        {
            CallLogger.SynchronousCallLogger synchronousCall = _Logger.LogFdtCall.Synchronous(CallDirection.Enter, RuntimeIdentifierFactory.CreateSignalIdentifier(), "Fdt.Dtm.IDtmAssemblyInfo.GetStaticFunctionAssemblies");
            synchronousCall.Entry();
            Exception callingException = null;

            try
            {
                // Same path as GetCoreAssemblies, asking the assembly provider for the static
                // function assemblies.
                return _StateMachine.DoTransition(DtmInfoBuilderSignal.AccessInformation, () => _DtmAssemblyInformationProvider.GetStaticFunctionAssemblies());
            }
            catch (Exception exc)
            {
                callingException = exc;
                throw;
            }
            finally
            {
                synchronousCall.Exit(callingException);
            }
        }

        /// <summary>
        /// This method retrieves all user interface assemblies available in a DTM's root-folder. 
        /// They are supposed to be consumed by a management system for deployment purposes.
        /// </summary>
        /// <returns>
        /// An FdtList of AssemblyInfo instances.
        /// </returns>
        [FdtApiMethod(IDSFD = "FDT-DTM-INFObuilder-API-13.7-MS", ReferenceType = ReferenceType.Method)]
        [CallCanBeReentrant]
        FdtList<Fdt.Deployment.AssemblyInfo> IDtmAssemblyInfo.GetUserInterfaceAssemblies()
        {
            CallLogger.SynchronousCallLogger synchronousCall = _Logger.LogFdtCall.Synchronous(CallDirection.Enter, RuntimeIdentifierFactory.CreateSignalIdentifier(), "Fdt.Dtm.IDtmAssemblyInfo.GetUserInterfaceAssemblies");
            synchronousCall.Entry();
            Exception callingException = null;

            try
            {
                // Same path again, for the user interface assemblies.
                return _StateMachine.DoTransition(DtmInfoBuilderSignal.AccessInformation, () => _DtmAssemblyInformationProvider.GetUserInterfaceAssemblies());
            }
            catch (Exception exc)
            {
                callingException = exc;
                throw;
            }
            finally
            {
                synchronousCall.Exit(callingException);
            }
        }

        #endregion
        /// <summary>
        /// This and the following Test properties hold values given to the internal constructor.
        /// The log writer is used in the constructor, and the rest are passed on during
        /// InitializeCore. All are null for instances made by the public constructor.
        /// </summary>
        internal ILogMessageWriter TestLogMessageWriter
        {
            get;
            private set;
        }

        internal IDtmConfiguration TestDtmConfiguration
        {
            get;
            private set;
        }

        internal Version TestConfigurationAssemblyVersion
        {
            get;
            private set;
        }

        internal IDtmResourceLoader TestDtmResourceLoader
        {
            get;
            private set;
        }

        [ExcludeFromCodeCoverage]
        internal DtmConfigurationManifest TestDtmConfigurationManifest
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads the state machine's current state for internal callers; it performs no transition
        /// and writes no call log records.
        /// </summary>
        internal DtmInfoBuilderState CurrentState
        {
            get
            {
                return _StateMachine.CurrentState;
            }
        }

        /// <summary>
        /// Sends progress information for asynchronous DTM operations.
        /// </summary>
        /// <param name="operationProgress">Provides information about the DTM operation execution the progress is sent for.</param>
        /// <param name="progressInfo">Object containing progress information.</param>
        private void SendProgress(OperationProgress operationProgress, ProgressInfo progressInfo)
        {
            // Passed to every OperationProgress as its signal delegate; both arguments are
            // required and checked before the host is called.
            if (operationProgress == null)
            {
                throw new ArgumentNullException("operationProgress");
            }
            if (progressInfo == null)
            {
                throw new ArgumentNullException("progressInfo");
            }

            // A failing host progress callback is only logged as a warning with the operation's id
            // and name and is then swallowed, so it cannot abort the running operation.
            try
            {
                operationProgress.InvokeFdtProgressCallback(progressInfo);
            }
            catch (Exception exc)
            {
                _Logger.LogWarning(this, exc, "Failed to send progress information for asynchronous DTM operation: Id={0}, Name={1}.", operationProgress.OperationIdentifier, operationProgress.OperationName);
            }
        }

        /// <summary>
        /// Registered as an entry action in the Disposed configuration in CreateStateMachine. It
        /// disposes the information provider first and then calls WaitAll on the operation
        /// scheduler.
        /// </summary>
        [CallCanBeReentrant(ReentrantTrigger = true)]
        private void ReleaseDtmResources()
        {
            _DtmInformationProvider.Dispose();
            _DtmOperationScheduler.WaitAll();
        }
    }

}
