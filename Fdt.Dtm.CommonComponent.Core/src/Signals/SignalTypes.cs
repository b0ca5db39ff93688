/*
 * Implements signals as created by the signal types. A Signal carries its type, its parameters, a
 * fresh runtime identifier, a full name that may be rewritten for non-default device roles, an
 * optional DTM proxy and a result slot guarded by a private lock. Producers store either a typed
 * result or an exception. Consumers query HasExecutionResult or HasException and then call
 * GetExecutionResult, which throws the stored failure. ActionSignal variants produce their result
 * by running a captured delegate, and SignalCollection indexes signals by identifier.
 */
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
	/// <summary>
	/// Single shared instance used as the result of signals that return nothing; the private
	/// constructor keeps Value the only instance.
	/// </summary>
	internal sealed class VoidSignalResult
	{
		private VoidSignalResult()
		{
		}

		public static readonly VoidSignalResult Value = new VoidSignalResult();
	}

	/// <summary>
	/// Shared placeholder parameters for signals without input, supplied by the signal types'
	/// Create methods.
	/// </summary>
	internal sealed class VoidSignalParameters
	{
		private VoidSignalParameters()
		{
		}

		public static readonly VoidSignalParameters Value = new VoidSignalParameters();
	}

	internal class Signal<TSignalParameters, TSignalExecutionResult> : ISignal<TSignalParameters, TSignalExecutionResult>, ISignal
	{
		/// <summary>
		/// Order matters here. Type must be set before CreateSignalFullName reads it, and the role
		/// container must be extracted before both the full name and the proxy fallback that use
		/// it.
		/// </summary>
		public Signal(ISignalType signalType, TSignalParameters parameters)
		{
			if (signalType == null)
			{
				throw new ArgumentNullException("signalType");
			}
			this.Type = signalType;
			this.Parameters = parameters;
			this._Result = null;
			this._DefaultResult = default(TSignalExecutionResult);
			this._ResultSyncObj = new object();
			this.Identifier = RuntimeIdentifierFactory.CreateSignalIdentifier();
			this._DeviceRoleContainer = this.ExtractDeviceRoleContainerFromParameters(parameters);
			this._FullName = this.CreateSignalFullName();
			this._DtmProxy = this.ExtractDtmProxyFromParameters(parameters);
		}

		/// <summary>
		/// Null until one of the SetExecutionResult overloads runs; every read and write of it
		/// happens under _ResultSyncObj.
		/// </summary>
		private SignalResult<TSignalExecutionResult> _Result;

		/// <summary>
		/// Always default(T), for example null for reference types or 0 for int;
		/// SetDefaultExecutionResult stores it as a success.
		/// </summary>
		private TSignalExecutionResult _DefaultResult;

		private object _ResultSyncObj;

		private RuntimeIdentifier _Identifier;

		private ISignalType _Type;

		private IDeviceRoleContainer _DeviceRoleContainer;

		private string _FullName;

		private Fdt.Frame.IDtmProxy _DtmProxy;

		public RuntimeIdentifier Identifier
		{
			get
			{
				return this._Identifier;
			}
			private set
			{
				this._Identifier = value;
			}
		}

		/// <summary>
		/// The Signal Type of the non-generic ISignal. This SignalType represents the IFdtFunction that was called over the FDT Interface.
		/// </summary>
		public ISignalType Type
		{
			get
			{
				return this._Type;
			}
			private set
			{
				this._Type = value;
			}
		}

		/// <summary>
		/// this property may not be used inside the method IDtm.Cancel, otherwise you may get a dead lock
		/// </summary>
		public OperationProgress Progress { get; set; }

		/// <summary>
		/// Replaces the exception with the type's default exception only when ExpectedExceptions is
		/// set, the exception's exact type is not listed and a factory exists. Subclasses of a
		/// listed type are replaced too, since the match is by type equality. GetType is called on
		/// the argument while the list is checked, so it must be non-null once the list is
		/// non-empty. Any later call overwrites an earlier result.
		/// </summary>
		public void SetExecutionResult(Exception unhandledException)
		{
			object objsync = this._ResultSyncObj;
			System.Threading.Monitor.Enter(objsync);
			try
			{
				IEnumerable<Type> expectedExceptions = this._Type.ExpectedExceptions;
				if (expectedExceptions != null && expectedExceptions.FirstOrDefault<Type>((Type item) => item == unhandledException.GetType()) == null && this._Type.CreateDefaultException != null)
				{
					unhandledException = this._Type.CreateDefaultException(this, unhandledException);
				}
				this._Result = new SignalResult<TSignalExecutionResult>(unhandledException);
			}
			finally
			{
				System.Threading.Monitor.Exit(objsync);
			}
		}

		/// <summary>
		/// Resolves to the typed overload because the field is of type TSignalExecutionResult, so
		/// it records a success rather than an exception.
		/// </summary>
		public void SetDefaultExecutionResult()
		{
			this.SetExecutionResult(this._DefaultResult);
		}

		public bool HasExecutionResult()
		{
			bool result;
			object objsync = this._ResultSyncObj;
			System.Threading.Monitor.Enter(objsync);
			try
			{
				result = (this._Result != null);
			}
			finally
			{
				System.Threading.Monitor.Exit(objsync);
			}
			return result;
		}

		/// <summary>
		/// HasExecutionResult takes the same lock again; Monitor locks are reentrant, so the nested
		/// call does not block.
		/// </summary>
		public bool HasException()
		{
			bool result = false;
			object objsync = this._ResultSyncObj;
			System.Threading.Monitor.Enter(objsync);
			try
			{
				if (this.HasExecutionResult() && this._Result.UnhandledException != null)
				{
					result = true;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(objsync);
			}
			return result;
		}

		/// <summary>
		/// Returns null both when no result exists and when the result is a success.
		/// </summary>
		public Exception GetException()
		{
			object objsync = this._ResultSyncObj;
			System.Threading.Monitor.Enter(objsync);
			Exception result;
			try
			{
				if (!this.HasExecutionResult())
				{
					result = null;
				}
				else
				{
					result = this._Result.UnhandledException;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(objsync);
			}
			return result;
		}

		public Fdt.Frame.IDtmProxy DtmProxy
		{
			get
			{
				return this._DtmProxy;
			}
			set
			{
				this._DtmProxy = value;
			}
		}

		/// <summary>
		/// A null assignment is ignored, so the container cannot be cleared. The name is recomputed
		/// only for a non-default role id and is otherwise left as it is.
		/// </summary>
		public IDeviceRoleContainer DeviceRoleContainer
		{
			get
			{
				return this._DeviceRoleContainer;
			}
			set
			{
				if (value != null)
				{
					this._DeviceRoleContainer = value;
					//recreate the full name because the signalTypes have different naming
					if (this._DeviceRoleContainer.RoleId != Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement.DeviceRoleContainer.DefaultRoleId)
					{
						this._FullName = this.CreateSignalFullName();
					}
				}
			}
		}

		public string FullName
		{
			get
			{
				return this._FullName;
			}
		}

		/// <summary>
		/// Throws InvalidOperationException before any result is set. For a stored failure whose
		/// type has a (string, Exception) constructor, a new instance with the same message and the
		/// original as inner exception is thrown, which keeps the original stack trace reachable.
		/// For example, a stored IOException("x") surfaces as new IOException("x", original). Types
		/// without that constructor are rethrown as the stored instance.
		/// </summary>
		public TSignalExecutionResult GetExecutionResult()
		{
			object objsync = this._ResultSyncObj;
			System.Threading.Monitor.Enter(objsync);
			TSignalExecutionResult result;
			try
			{
				if (this._Result == null)
				{
					throw new InvalidOperationException("Cannot perform GetExecutionResult due to the SetExecutionResult was never called.");
				}
				if (this._Result.UnhandledException != null)
				{
					if (this._Result.UnhandledException.GetType().GetConstructor(new Type[] { typeof(string), typeof(Exception) }) == null)
					{
						throw this._Result.UnhandledException;
					}
					throw (Exception)Activator.CreateInstance(this._Result.UnhandledException.GetType(), new object[]
					{
						this._Result.UnhandledException.Message,
						this._Result.UnhandledException
					});
				}
				result = this._Result.Result;
			}
			finally
			{
				System.Threading.Monitor.Exit(objsync);
			}
			return result;
		}

		/// <summary>
		/// Overwrites any earlier result or exception; nothing prevents setting it twice.
		/// </summary>
		public void SetExecutionResult(TSignalExecutionResult result)
		{
			object objsync = this._ResultSyncObj;
			System.Threading.Monitor.Enter(objsync);
			try
			{
				this._Result = new SignalResult<TSignalExecutionResult>(result);
			}
			finally
			{
				System.Threading.Monitor.Exit(objsync);
			}
		}

		//Do not make other method calls in the setter of this property!!!
		public TSignalParameters Parameters { get; private set; }

		/// <summary>
		/// Prefers parameters that are themselves a proxy, then the original proxy inside proxy
		/// signal parameters, and finally the role container if it also implements IDtmProxy.
		/// Returns null if none of these apply.
		/// </summary>
		private Fdt.Frame.IDtmProxy ExtractDtmProxyFromParameters(TSignalParameters parameters)
		{
			Fdt.Frame.IDtmProxy dtmProxy = null;
			if (parameters is Fdt.Frame.IDtmProxy)
			{
				dtmProxy = (Fdt.Frame.IDtmProxy)((object)parameters);
			}
			else if (parameters is CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxySignalParameters)
			{
				dtmProxy = ((CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxySignalParameters)((object)parameters)).OriginalDtmProxy;
			}
			return dtmProxy ?? (this._DeviceRoleContainer as Fdt.Frame.IDtmProxy);
		}

		/// <summary>
		/// Parameters that are a role container win over ones that merely give access to one. Other
		/// parameters, including VoidSignalParameters, yield null.
		/// </summary>
		private IDeviceRoleContainer ExtractDeviceRoleContainerFromParameters(TSignalParameters parameters)
		{
			IDeviceRoleContainer deviceRoleContainer = null;
			if (parameters is IDeviceRoleContainer)
			{
				deviceRoleContainer = (IDeviceRoleContainer)((object)parameters);
			}
			else if (parameters is FdtSignal.Dtm.IDtm.IDeviceRoleAccessParameters)
			{
				deviceRoleContainer = ((FdtSignal.Dtm.IDtm.IDeviceRoleAccessParameters)((object)parameters)).RoleContainer;
			}
			return deviceRoleContainer;
		}

		/// <summary>
		/// Keeps the type's full name when there is no container or the role is the default one.
		/// Otherwise it renames the interface segment according to the parent type: for example,
		/// X.IDtm.Cancel becomes X.IDtmRoleAccess.Cancel, and X.DtmProxy.IDtmProxy.Get becomes
		/// X.DtmProxyRoleAccess.IDtmProxyRoleAccess.Get. Other parent types keep the base name.
		/// </summary>
		private string CreateSignalFullName()
		{
			if (this._DeviceRoleContainer != null && this._DeviceRoleContainer.RoleId != Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement.DeviceRoleContainer.DefaultRoleId)
			{
				string retVal = this.Type.FullName;
				if (this.Type.IsMemberOf<FdtSignal.Dtm.IDtm>())
				{
					retVal = retVal.Replace(".IDtm.", ".IDtmRoleAccess.");
				}
				else if (this.Type.IsMemberOf<FdtSignal.Frame.DtmProxy.IDtmProxy>() || this.Type.IsMemberOf<CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDtmProxy>())
				{
					retVal = retVal.Replace(".DtmProxy.", ".DtmProxyRoleAccess.").Replace(".IDtmProxy.", ".IDtmProxyRoleAccess.");
				}
				else if (this.Type.IsMemberOf<FdtSignal.Frame.DtmProxy.IInstanceData>() || this.Type.IsMemberOf<FdtSignal.Frame.DtmProxy.IDeviceData>() || this.Type.IsMemberOf<FdtSignal.Frame.DtmProxy.INetworkData>() || this.Type.IsMemberOf<FdtSignal.Frame.DtmProxy.IProcessData>() || this.Type.IsMemberOf<FdtSignal.Frame.DtmProxy.IReporting>() || this.Type.IsMemberOf<FdtSignal.Frame.DtmProxy.IComparison>() || this.Type.IsMemberOf<CustomCodeSignal.CommonComponent.Frame.DtmProxy.IInstanceData>() || this.Type.IsMemberOf<CustomCodeSignal.CommonComponent.Frame.DtmProxy.IDeviceData>() || this.Type.IsMemberOf<CustomCodeSignal.CommonComponent.Frame.DtmProxy.INetworkData>() || this.Type.IsMemberOf<CustomCodeSignal.CommonComponent.Frame.DtmProxy.IProcessData>() || this.Type.IsMemberOf<CustomCodeSignal.CommonComponent.Frame.DtmProxy.IReporting>() || this.Type.IsMemberOf<CustomCodeSignal.CommonComponent.Frame.DtmProxy.IComparison>())
				{
					retVal = retVal.Replace(".DtmProxy.", ".DtmProxyRoleAccess.");
				}
				return retVal;
			}
			else
			{
				return this.Type.FullName;
			}
		}

		/// <summary>
		/// Holds exactly one outcome: either a result with a null exception, or an exception with a
		/// default result.
		/// </summary>
		private sealed class SignalResult<TResult>
		{
			public SignalResult(TResult result)
			{
				this.Result = result;
				this.UnhandledException = null;
			}

			public SignalResult(Exception result)
			{
				this.Result = default(TResult);
				this.UnhandledException = result;
			}

			public TResult Result { get; private set; }

			public Exception UnhandledException { get; private set; }
		}
	}

	internal class ActionSignal<TSignalExecutionResult> : Signal<VoidSignalParameters, TSignalExecutionResult>, IActionSignal, ISignal
	{
		public ActionSignal(ISignalType signalType, Func<TSignalExecutionResult> signalAction) : base(signalType, VoidSignalParameters.Value)
		{
			if (signalAction == null)
			{
				throw new ArgumentNullException("signalAction");
			}
			this._SignalAction = signalAction;
		}

		private readonly Func<TSignalExecutionResult> _SignalAction;

		/// <summary>
		/// Any exception from the delegate is caught and stored, so callers observe it through
		/// GetExecutionResult rather than here.
		/// </summary>
		public void ExecuteAction()
		{
			try
			{
				TSignalExecutionResult result = this._SignalAction();
				this.SetExecutionResult(result);
			}
			catch (Exception ex)
			{
				this.SetExecutionResult(ex);
			}
		}
	}

	internal class ActionSignal : ActionSignal<VoidSignalResult>
	{
		/// <summary>
		/// A null action is passed on as null so the base constructor throws ArgumentNullException;
		/// otherwise the action is wrapped to return VoidSignalResult.Value.
		/// </summary>
		public ActionSignal(ISignalType signalType, Action signalAction) : base(signalType, signalAction == null ? null : new Func<VoidSignalResult>(() => { signalAction(); return VoidSignalResult.Value; }))
		{
		}
	}

	/// <summary>
	/// Keys each signal by its Identifier; adding a second signal with an equal identifier throws
	/// ArgumentException from KeyedCollection.
	/// </summary>
	internal sealed class SignalCollection : KeyedCollection<RuntimeIdentifier, ISignal>
	{
		protected override RuntimeIdentifier GetKeyForItem(ISignal item)
		{
			return item.Identifier;
		}
	}
}
