/*
 * Disposable that disposes every given handle in order on each Dispose call; null entries are not
 * skipped.
 */
using System;

namespace System.Reactive.Disposables
{
	public class CompositeDisposable : Disposable
	{
		static void DisposeAll (IDisposable[] ds) {
			foreach (var d in ds) {
				d.Dispose ();	
			}
		}

		public CompositeDisposable (params IDisposable [] disposables) {
			dispose = () => DisposeAll(disposables);
		}
	}
}
