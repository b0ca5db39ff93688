/*
 * Describes kinds of signals. Each type fixes a dotted full name derived from its generic parent
 * interface type, a set of feature flags queried through bit tests, optional expected-exception
 * and default-exception settings, and optional two-way concurrency links to other types. Generic
 * subclasses act as factories and casters for the matching Signal or ActionSignal class, so
 * callers create, recognise and unwrap signals through the type object. Signal groups bundle a Get
 * type, and optionally a Set type, under one name and always add the SignalGroup flag.
 */
using Fdt.Dtm.CommonComponent.Core.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Infrastructure.Runtime;
using System;
using System.Collections.Generic;
using System.Text;

namespace Fdt.Dtm.CommonComponent.Core.Signals
{
	/// <summary>
	/// Base of every signal type. TParentType is used only as a marker, both for building the name
	/// and for IsMemberOf comparisons.
	/// </summary>
	internal abstract class SignalType<TParentType> : ISignalType
	{
		/// <summary>
		/// Runs the name-only constructor first, then overwrites the Default features it set with
		/// the given flags.
		/// </summary>
		protected SignalType(string signalName, SignalFeatures signalFeatures) : this(signalName)
		{
			this._SignalFeatures = signalFeatures;
		}

		protected SignalType(string signalName)
		{
			this._FullName = SignalType<TParentType>.CreateFullName(signalName);
			this.ParentInterface = typeof(TParentType);
			this._SignalFeatures = SignalFeatures.Default;
			this._ConcurrentSignals = null; // creating the HashSet only if it is needed because elements of this class will be created very often
		}
		/// <summary>
		/// Fixed at construction; each Is... query below is a bit test against this value.
		/// </summary>
		private readonly SignalFeatures _SignalFeatures;
		private readonly string _FullName;
		/// <summary>
		/// Stays null until ExpectedExceptions is assigned; Signal treats null as no filtering at
		/// all.
		/// </summary>
		private List<Type> _ExpectedExceptions;
		private Func<ISignal, Exception, Exception> _CreateDefaultExceptionFunc;
		/// <summary>
		/// Peers this type may run alongside. Null means non-concurrent, and once created the set
		/// is never reset to null.
		/// </summary>
		private HashSet<ISignalType> _ConcurrentSignals;

		#region ISignalType Members

		public string FullName
		{
			get
			{
				return this._FullName;
			}
		}

		/// <summary>
		/// Exact type match only: a parent interface that derives from or implements
		/// TParentInterface does not count.
		/// </summary>
		public bool IsMemberOf<TParentInterface>()
		{
			return typeof(TParentType) == typeof(TParentInterface);
		}

		public Type ParentInterface { get; private set; }

		public bool IsInternal()
		{
			return (this._SignalFeatures & SignalFeatures.Internal) > 0;
		}

		/// <summary>
		/// True only when CustomCode is set and Internal is clear. For example, Internal|CustomCode
		/// masks to both bits and fails the equality.
		/// </summary>
		public bool IsCustomCode()
		{
			return (this._SignalFeatures & (SignalFeatures.Internal | SignalFeatures.CustomCode)) == SignalFeatures.CustomCode;
		}

		public bool AutoResponseWhenInvalidState()
		{
			return (this._SignalFeatures & SignalFeatures.WaitOnShutdown) > 0;
		}

		/// <summary>
		/// True when neither Internal nor CustomCode is set, so exactly one of IsInternal,
		/// IsCustomCode and IsFdt holds for any flag value.
		/// </summary>
		public bool IsFdt()
		{
			return (this._SignalFeatures & (SignalFeatures.Internal | SignalFeatures.CustomCode)) == 0;
		}

		public bool IsWaitOnShutdownNeeded()
		{
			return (this._SignalFeatures & SignalFeatures.WaitOnShutdown) > 0;
		}

		public bool IsSignalGroup()
		{
			return (this._SignalFeatures & SignalFeatures.SignalGroup) > 0;
		}

		public bool IsSignalGroupBeginCall()
		{
			return (this._SignalFeatures & SignalFeatures.SignalGroupBeginCall) > 0;
		}

		public bool IsSignalGroupEndCall()
		{
			return (this._SignalFeatures & SignalFeatures.SignalGroupEndCall) > 0;
		}

		public bool IsAsynchronous()
		{
			return (this._SignalFeatures & SignalFeatures.ProcessAsynchronously) > 0;
		}

		public bool IsSynchronousExecutionRequired()
		{
			return (this._SignalFeatures & SignalFeatures.SynchronousExecutionRequired) > 0;
		}


		public bool IsTask()
		{
			return (this._SignalFeatures & SignalFeatures.Task) > 0;
		}

		/// <summary>
		/// Any type that took part in MakeConcurrent counts as concurrent, even toward types that
		/// are not in its set.
		/// </summary>
		public bool IsConcurrent()
		{
			return this._ConcurrentSignals != null;
		}

		/// <summary>
		/// Both types must already be concurrent, otherwise InvalidOperationException is thrown
		/// rather than false returned. Membership then uses default equality, which for these
		/// classes is reference equality since none of them overrides Equals.
		/// </summary>
		public bool IsConcurrentTo(ISignalType signalType)
		{
			if (signalType == null)
			{
				throw new ArgumentNullException("signalType");
			}
			if (!signalType.IsConcurrent())
			{
				throw new InvalidOperationException("The specified signal is not concurrent.");
			}
			if (!this.IsConcurrent())
			{
				throw new InvalidOperationException("The current signal is not concurrent.");
			}
			return this._ConcurrentSignals.Contains(signalType);
		}

		/// <summary>
		/// Links two types in both directions and creates each set on first use. Repeating a pair
		/// is harmless because HashSet.Add ignores duplicates. A type linked to itself ends up in
		/// its own set.
		/// </summary>
		internal void MakeConcurrent<TConcurentParentType>(SignalType<TConcurentParentType> concurrentSignalType)
		{
			if (concurrentSignalType == null)
			{
				throw new ArgumentNullException("concurrentSignalType");
			}
			if (this._ConcurrentSignals == null)
			{
				this._ConcurrentSignals = new HashSet<ISignalType>();
			}
			if (concurrentSignalType._ConcurrentSignals == null)
			{
				concurrentSignalType._ConcurrentSignals = new HashSet<ISignalType>();
			}
			this._ConcurrentSignals.Add(concurrentSignalType);
			concurrentSignalType._ConcurrentSignals.Add(this);
		}
		#endregion ISignalType Members

		/// <summary>
		/// Builds the name from the parent type's full name. It drops the first
		/// assembly-name-length plus one characters (assuming the namespace begins with the
		/// assembly name and a dot), turns nested-type separators into dots, shortens one namespace
		/// segment and strips another, then appends the signal name. For example, with assembly
		/// A.B, parent A.B.Signals.FdtSignal+Dtm+IDtm and name Cancel: removing 4 chars gives
		/// Signals.FdtSignal+Dtm+IDtm, then Signals.FdtSignal.Dtm.IDtm, then Fdt.Dtm.IDtm, and the
		/// result is Fdt.Dtm.IDtm.Cancel.
		/// </summary>
		private static string CreateFullName(string signalName)
		{
			Type parentType = typeof(TParentType);
			StringBuilder result = new StringBuilder(parentType.FullName);
			//Remove the leading namespace and the point
			int asmNameLength = parentType.Assembly.GetName().Name.Length;
			// Throws ArgumentOutOfRangeException if the type's full name is shorter than the
			// assembly name plus one.
			result.Remove(0, asmNameLength + 1);
			//The '+' char is the nested type separator in the CLI world
			result.Replace('+', '.');
			//Replace the Namespace of the FdtFunctions
			result.Replace("Signals.FdtSignal", "Fdt");
			//Remove the CustomCodeSignal namespace for compatibility issues
			result.Replace("Signals.CustomCodeSignal.", "");
			//Append the function signalName
			result.Append('.');
			result.Append(signalName);
			return result.ToString();
		}

		public override string ToString()
		{
			return this.FullName;
		}

		/// <summary>
		/// The getter returns null until set. The setter copies the given sequence into a fresh
		/// list, so later changes to the caller's collection are not seen, and a null value throws
		/// from AddRange.
		/// </summary>
		public IEnumerable<Type> ExpectedExceptions
		{
			get
			{
				return this._ExpectedExceptions;
			}
			set
			{
				this._ExpectedExceptions = new List<Type>();
				this._ExpectedExceptions.AddRange(value);
			}
		}

		/// <summary>
		/// Consulted by Signal.SetExecutionResult(Exception) to replace an exception whose type is
		/// not in ExpectedExceptions. It receives the signal and the original exception.
		/// </summary>
		public Func<ISignal, Exception, Exception> CreateDefaultException
		{
			get
			{
				return this._CreateDefaultExceptionFunc;
			}
			set
			{
				this._CreateDefaultExceptionFunc = value;
			}
		}


	}

	/// <summary>
	/// Type for signals without input: Create supplies the shared VoidSignalParameters.Value as
	/// parameters.
	/// </summary>
	internal class SignalType<TParentType, TResult> : SignalType<TParentType>
	{
		public SignalType(string signalName) : base(signalName)
		{
		}

		public SignalType(string signalName, SignalFeatures signalFeatures) : base(signalName, signalFeatures)
		{
		}

		public Signal<VoidSignalParameters, TResult> Create()
		{
			return new Signal<VoidSignalParameters, TResult>(this, VoidSignalParameters.Value);
		}

		/// <summary>
		/// Throws InvalidCastException for a signal of another generic shape, while SafeCast
		/// returns null instead.
		/// </summary>
		public Signal<VoidSignalParameters, TResult> Cast(ISignal signal)
		{
			return (Signal<VoidSignalParameters, TResult>)signal;
		}

		public Signal<VoidSignalParameters, TResult> SafeCast(ISignal signal)
		{
			return signal as Signal<VoidSignalParameters, TResult>;
		}

		/// <summary>
		/// Reinterprets the signal's Progress as the typed progress. A null Progress yields null,
		/// and a differently typed one throws InvalidCastException.
		/// </summary>
		public OperationProgress<TResult> CastProgress(ISignal signal)
		{
			if (signal == null)
			{
				throw new ArgumentNullException("signal");
			}
			return (OperationProgress<TResult>)signal.Progress;
		}
	}

	/// <summary>
	/// Same pattern with typed input parameters, handed straight to the new Signal, which inspects
	/// them for a role container and a DTM proxy.
	/// </summary>
	internal class SignalType<TParentType, TParameters, TResult> : SignalType<TParentType>
	{
		public SignalType(string signalName) : base(signalName)
		{
		}

		public SignalType(string signalName, SignalFeatures signalFeatures) : base(signalName, signalFeatures)
		{
		}

		public Signal<TParameters, TResult> Create(TParameters parameters)
		{
			return new Signal<TParameters, TResult>(this, parameters);
		}

		public Signal<TParameters, TResult> Cast(ISignal signal)
		{
			return (Signal<TParameters, TResult>)signal;
		}

		public Signal<TParameters, TResult> SafeCast(ISignal signal)
		{
			return signal as Signal<TParameters, TResult>;
		}

		public OperationProgress<TResult> CastProgress(ISignal signal)
		{
			if (signal == null)
			{
				throw new ArgumentNullException("signal");
			}
			return (OperationProgress<TResult>)signal.Progress;
		}
	}

	/// <summary>
	/// Type for signals that run a delegate producing a result. Create wraps the function in an
	/// ActionSignal that executes it later through ExecuteAction.
	/// </summary>
	internal class FunctionSignalType<TParentType, TResult> : SignalType<TParentType>
	{
		public FunctionSignalType(string signalName) : base(signalName)
		{
		}

		public FunctionSignalType(string signalName, SignalFeatures signalFeatures) : base(signalName, signalFeatures)
		{
		}

		public ActionSignal<TResult> Create(Func<TResult> signalAction)
		{
			return new ActionSignal<TResult>(this, signalAction);
		}

		public ActionSignal<TResult> Cast(ISignal signal)
		{
			return (ActionSignal<TResult>)signal;
		}

		public ActionSignal<TResult> SafeCast(ISignal signal)
		{
			return signal as ActionSignal<TResult>;
		}
	}

	/// <summary>
	/// Action counterpart: the parameterless delegate is wrapped so that its result is
	/// VoidSignalResult.Value.
	/// </summary>
	internal class ActionSignalType<TParentType> : SignalType<TParentType>
	{
		public ActionSignalType(string signalName) : base(signalName)
		{
		}

		public ActionSignalType(string signalName, SignalFeatures signalFeatures) : base(signalName, signalFeatures)
		{
		}

		public ActionSignal Create(Action signalAction)
		{
			return new ActionSignal(this, signalAction);
		}

		public ActionSignal Cast(ISignal signal)
		{
			return (ActionSignal)signal;
		}

		public ActionSignal SafeCast(ISignal signal)
		{
			return signal as ActionSignal;
		}
	}

	/// <summary>
	/// Same creation and casting as the single-parameter ActionSignalType, producing plain
	/// ActionSignal instances.
	/// </summary>
	internal class ActionSignalType<TParentType, TIntermediateResult> : SignalType<TParentType>
	{
		public ActionSignalType(string signalName) : base(signalName)
		{
		}

		public ActionSignalType(string signalName, SignalFeatures signalFeatures) : base(signalName, signalFeatures)
		{
		}

		public ActionSignal Create(Action signalAction)
		{
			return new ActionSignal(this, signalAction);
		}

		public ActionSignal Cast(ISignal signal)
		{
			return (ActionSignal)signal;
		}

		public ActionSignal SafeCast(ISignal signal)
		{
			return signal as ActionSignal;
		}
	}

	/// <summary>
	/// Lets callers enumerate every signal type that makes up one grouped member.
	/// </summary>
	internal abstract class SignalGroup
	{
		public abstract IEnumerable<ISignalType> GetSignalTypes();
	}

	/// <summary>
	/// Groups a getter type named signalName.Get. For example, signalName Value gives Value.Get,
	/// which CreateFullName then prefixes with the parent path.
	/// </summary>
	internal class ReadonlyPropertySignalGroup<TParentType, TValue> : SignalGroup
	{
		public readonly SignalType<TParentType, TValue> Get;

		public ReadonlyPropertySignalGroup(string signalName)
		{
			this.Get = new SignalType<TParentType, TValue>(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", new object[]
			{
				signalName,
				"Get"
			}), SignalFeatures.SignalGroup);
		}
		/// <summary>
		/// The caller's flags are kept and SignalGroup is OR'ed in, so IsSignalGroup is true
		/// whichever constructor is used.
		/// </summary>
		public ReadonlyPropertySignalGroup(string signalName, SignalFeatures signalFeatures)
		{
			this.Get = new SignalType<TParentType, TValue>(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", new object[]
			{
				signalName,
				"Get"
			}), signalFeatures | SignalFeatures.SignalGroup);
		}

		/// <summary>
		/// Returns a new list on each call, so callers may modify it without affecting the group.
		/// </summary>
		public override IEnumerable<ISignalType> GetSignalTypes()
		{
			return new List<ISignalType>()
			{
				this.Get
			};
		}
	}

	/// <summary>
	/// Adds a Set type named signalName.Set that takes the value as parameters and returns
	/// VoidSignalResult.
	/// </summary>
	internal sealed class PropertySignalGroup<TParentType, TValue> : ReadonlyPropertySignalGroup<TParentType, TValue>
	{
		public readonly SignalType<TParentType, TValue, VoidSignalResult> Set;

		public PropertySignalGroup(string signalName) : base(signalName)
		{
			this.Set = new SignalType<TParentType, TValue, VoidSignalResult>(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", new object[]
			{
				signalName,
				"Set"
			}), SignalFeatures.SignalGroup);
		}
		public PropertySignalGroup(string signalName, SignalFeatures signalFeatures) : base(signalName, signalFeatures)
		{
			this.Set = new SignalType<TParentType, TValue, VoidSignalResult>(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", new object[]
			{
				signalName,
				"Set"
			}), signalFeatures | SignalFeatures.SignalGroup);
		}

		/// <summary>
		/// Order is Get then Set.
		/// </summary>
		public override IEnumerable<ISignalType> GetSignalTypes()
		{
			return new List<ISignalType>()
			{
				this.Get,
				this.Set
			};
		}
	}

	/// <summary>
	/// Role-aware getter: its parameter is an IDeviceRoleContainer, which the Signal constructor
	/// picks up as the signal's role container and uses for the role-specific full name.
	/// </summary>
	internal class ReadonlyPropertyRoleSignalGroup<TParentType, TValue> : SignalGroup
	{
		public readonly SignalType<TParentType, IDeviceRoleContainer, TValue> Get;

		public ReadonlyPropertyRoleSignalGroup(string signalName)
		{
			this.Get = new SignalType<TParentType, IDeviceRoleContainer, TValue>(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", new object[]
			{
				signalName,
				"Get"
			}), SignalFeatures.SignalGroup);
		}
		public ReadonlyPropertyRoleSignalGroup(string signalName, SignalFeatures signalFeatures)
		{
			this.Get = new SignalType<TParentType, IDeviceRoleContainer, TValue>(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", new object[]
			{
				signalName,
				"Get"
			}), signalFeatures | SignalFeatures.SignalGroup);
		}

		public override IEnumerable<ISignalType> GetSignalTypes()
		{
			return new List<ISignalType>()
			{
				this.Get
			};
		}
	}

	/// <summary>
	/// Setter parameters combine the role with the new value through
	/// DeviceRolePropertySetterParameters.
	/// </summary>
	internal sealed class PropertyRoleSignalGroup<TParentType, TValue> : ReadonlyPropertyRoleSignalGroup<TParentType, TValue>
	{
		public readonly SignalType<TParentType, FdtSignal.Dtm.IDtm.DeviceRolePropertySetterParameters<TValue>, VoidSignalResult> Set;

		public PropertyRoleSignalGroup(string signalName) : base(signalName)
		{
			this.Set = new SignalType<TParentType, FdtSignal.Dtm.IDtm.DeviceRolePropertySetterParameters<TValue>, VoidSignalResult>(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", new object[]
			{
				signalName,
				"Set"
			}), SignalFeatures.SignalGroup);
		}

		public PropertyRoleSignalGroup(string signalName, SignalFeatures signalFeatures) : base(signalName, signalFeatures)
		{
			this.Set = new SignalType<TParentType, FdtSignal.Dtm.IDtm.DeviceRolePropertySetterParameters<TValue>, VoidSignalResult>(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", new object[]
			{
				signalName,
				"Set"
			}), signalFeatures | SignalFeatures.SignalGroup);
		}

		public override IEnumerable<ISignalType> GetSignalTypes()
		{
			return new List<ISignalType>()
			{
				this.Get,
				this.Set
			};
		}
	}

	/// <summary>
	/// Getter built as a FunctionSignalType, so each Get signal carries the delegate that produces
	/// the value.
	/// </summary>
	internal class ReadonlyPropertyActionSignalGroup<TParentType, TValue> : SignalGroup
	{
		public readonly FunctionSignalType<TParentType, TValue> Get;

		public ReadonlyPropertyActionSignalGroup(string signalName)
		{
			this.Get = new FunctionSignalType<TParentType, TValue>(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", new object[]
			{
				signalName,
				"Get"
			}), SignalFeatures.SignalGroup);
		}
		public ReadonlyPropertyActionSignalGroup(string signalName, SignalFeatures signalFeatures)
		{
			this.Get = new FunctionSignalType<TParentType, TValue>(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", new object[]
			{
				signalName,
				"Get"
			}), signalFeatures | SignalFeatures.SignalGroup);
		}

		public override IEnumerable<ISignalType> GetSignalTypes()
		{
			return new List<ISignalType>()
			{
				this.Get
			};
		}
	}
}
