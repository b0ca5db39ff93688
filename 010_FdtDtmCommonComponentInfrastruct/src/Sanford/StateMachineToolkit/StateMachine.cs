/*
 * Declares toolkit support types: an exception policy with two choices, a history type numbered
 * from zero, and a generic storage interface exposing one readable and writable Value.
 */
#region Using Directives


#endregion

namespace Sanford.StateMachineToolkit {
	/// <summary>
	/// ExceptionPolicy enumeration
	/// </summary>
	///
	public enum ExceptionPolicy {
		Swallow,
		RaiseExceptionEvent
	}

	/// <summary>
	/// HistoryType enumeration
	/// </summary>
	
	public enum HistoryType {
		None = 0,
		Shallow,
		Deep,
	}

	/// <summary>
	/// IStateStorage interface
	/// </summary>

	public interface IStateStorage<T> {
		T Value { get;set; }
	}

}
