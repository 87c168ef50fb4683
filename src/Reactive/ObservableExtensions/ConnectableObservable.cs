/*
 * Multicasts one source: observers join an internal subject, and Connect subscribes that subject
 * to the source, so values flow only after Connect.
 */
using System;
using System.Reactive.Subjects;

namespace System.Reactive
{
    internal class ConnectableObservable<T> : IConnectableObservable<T>
	{
		IObservable<T> observable;
		Subject<T> subject = new Subject<T> ();

		public ConnectableObservable (IObservable<T> obs) {
			observable = obs;
		}

		public IDisposable Connect () {
			return observable.Subscribe (subject);
		}

		public IDisposable Subscribe (IObserver<T> observer) {
			return subject.Subscribe (observer);
		}
}
}
