/*
 * Broadcasts each notification to all current subscribers; subscribing adds the observer to a
 * list, and disposing the returned handle removes it.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace System.Reactive.Subjects
{
	public class Subject<T> : ISubject<T>
	{
		List<IObserver<T>> observers = new List<IObserver<T>>();

		public void OnNext (T x) {
			// Iterates over a snapshot so observers may subscribe or unsubscribe during delivery
			// without breaking the enumeration.
			foreach (var observer in observers.ToArray()) {
				observer.OnNext (x);
			}
		}

		public void OnError (Exception e) {
			foreach (var observer in observers.ToArray()) {
				observer.OnError (e);
			}
		}

		public void OnCompleted () {
			foreach (var observer in observers.ToArray()) {
				observer.OnCompleted ();
			}
		}

		public IDisposable Subscribe (IObserver<T> observer) {
			observers.Add (observer);

			return Disposable.Create (() => {
				observers.Remove (observer);
			});
		}
	}
}
