/*
 * Delegate-backed observable: each Subscribe reruns the stored function, so any state the function
 * creates belongs to that one subscription.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Subjects;


namespace System.Reactive
{
	internal class Observable<T> : IObservable<T>
	{
		public Func<IObserver<T>, IDisposable> subscribe;

		public IDisposable Subscribe (IObserver<T> observer) {
			return subscribe (observer);
		}

		public Observable (Func<IObserver<T>, IDisposable> subscribe) {
			this.subscribe = subscribe;
		}
	}
}
