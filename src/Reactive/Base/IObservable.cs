/*
 * Push-based contract: observables hand values to observers and return a handle that stops
 * delivery; connectable ones start only on Connect.
 */
using System;

namespace System.Reactive
{
	public interface IConnectableObservable<T> : IObservable<T>
	{
		IDisposable Connect();
	}

	public interface IObservable<T>
	{
		IDisposable Subscribe (IObserver<T> observer);
	}

	public interface IObserver<T>
	{
		void OnNext (T x);
	    void OnCompleted(); 
		void OnError(Exception e);
	}

	public interface ISubject<T> : IObserver<T>, IObservable<T>
	{
	}
}
