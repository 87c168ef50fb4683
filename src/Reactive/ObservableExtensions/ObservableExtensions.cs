/*
 * LINQ-style operators that build new observables from delegates run at subscription time. Each
 * operator's lambda creates fresh flags, lists and disposables per subscriber, wraps the
 * downstream observer in an Observer.Create adapter, subscribes it upstream and returns a handle
 * that tears the chain down. Values, errors and completion pass through these adapters
 * synchronously on the caller's thread. For that reason several operators guard against a source
 * that emits or completes before its own Subscribe call has returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;

namespace System.Reactive.Linq
{

	public static class Observable
	{    
		/// <summary>
		/// Maps each value through f; errors and completion pass through unchanged.
		/// </summary>
		public static IObservable <R> Select <T, R> (this IObservable<T> source, Func<T, R> f) {
			return new Reactive.Observable <R> (
				observer => {
                    var o = Observer.Create<T>(x => { observer.OnNext(f(x)); }, e => { observer.OnError(e); }, () => { observer.OnCompleted(); }); 
					return source.Subscribe(o);
				});
		}

		public static IObservable <T> Merge <T> (this IObservable<T> source, IObservable<T> other) {

			return new Reactive.Observable<T>(
				observer => {

					// The first completion flips done; only the second, from whichever source
					// finishes last, completes the observer.
					bool done = false;
					// Once either source errors, later values are not forwarded; they dispose both
					// subscriptions through ds instead, when ds is set.
					bool error = false;
					IDisposable ds = null;   
                    var o = Observer.Create<T>(x => { if (error) { if (ds != null) ds.Dispose(); } else observer.OnNext(x); },
                                               e => { error = true; observer.OnError(e); },
                                               () => { if (done) observer.OnCompleted(); done = true; });

					var d1 = source.Subscribe(o);
					var d2 = other.Subscribe(o);

					// ds is assigned only after both Subscribe calls return, which is why the
					// value handler checks it for null.
					ds = new CompositeDisposable(d1, d2);

					return ds;
				}
			);
		}

		public static IObservable <T> Merge <T> (this IObservable<IObservable<T>> source) {
			return new Reactive.Observable<T> (
                observer => {

                    // Holds the live inner subscriptions; the observer completes only when the
                    // outer source is done and this list is empty.
                    var disposables = new List<IDisposable>();
                    bool done = false;
                    // Outer completion sets done and completes at once only if no inner sequence
                    // is still running; an outer error disposes all inner subscriptions.
                    var obs = Observer.Create<IObservable<T>>(
                        x =>
                        {
                            IDisposable d = null;
                            // finished records an inner sequence that completes during its own
                            // Subscribe call, while d is still null; after Subscribe returns, d is
                            // then disposed instead of being kept in the list.
                            bool finished = false;
                            // On inner completion the subscription leaves the list, and if the
                            // outer source already completed and nothing remains, the observer
                            // completes; an inner error is forwarded and every live inner
                            // subscription is disposed.
                            var o = Observer.Create<T>(y => observer.OnNext(y),
                                                       e => { observer.OnError(e); foreach (var disp in disposables) disp.Dispose(); },
                                                       () => { finished = true; disposables.Remove(d); if (d != null) d.Dispose(); if (done && !disposables.Any()) observer.OnCompleted(); });
                            d = x.Subscribe(o);
                            if (finished) d.Dispose(); else disposables.Add(d);
                        },
                        e => { observer.OnError(e); foreach (var d in disposables) d.Dispose(); },
                        () => { done = true; if (!disposables.Any()) observer.OnCompleted(); });

                    // Disposing the result ends the outer subscription first, then every inner one
                    // still in the list.
                    return new CompositeDisposable(source.Subscribe(obs), Disposable.Create(() => { foreach (var d in disposables) d.Dispose(); }));
                });
		}

		/// <summary>
		/// Maps each value to an inner observable and flattens them with Merge, so results
		/// interleave in arrival order; declared without this, it is called as a static method.
		/// </summary>
		public static IObservable<R> SelectMany <T, R> (IObservable<T> source, Func<T, IObservable<R>> f) {
			return Select (source, f).Merge ();
		}

		public static IObservable <T> Where <T> (this IObservable<T> source, Func<T, bool> pred) {
			return new Reactive.Observable<T> (
                observer =>
                {
                    // Forwards only values for which pred returns true.
                    var o = Observer.Create<T>(x => { if (pred(x)) observer.OnNext(x); },
                                               e => { observer.OnError(e); },
                                               () => { observer.OnCompleted(); });
                    return source.Subscribe(o);
				});
		}

		/// <summary>
		/// Nothing is subscribed to source until Connect is called on the returned wrapper.
		/// </summary>
		public static Reactive.IConnectableObservable<T> Publish <T> (this IObservable<T> source) {
			return new Reactive.ConnectableObservable<T> (source);
		}

		/// <summary>
		/// Emits value and completes synchronously inside Subscribe, before the handle is returned;
		/// the handle does nothing.
		/// </summary>
		public static IObservable<T> Return <T>(T value) {
			return new Observable<T> (
				observer => {
					observer.OnNext (value);	
					observer.OnCompleted ();
					return Disposable.Create (() => {});
				});    
		}

		public static IObservable<T> Never <T>() {
			return new Observable<T> (
				observer => {
					// The observer is never called; the handle does nothing.
					return Disposable.Create (() => {});
				});    
		}

		public static IObservable<T> Concat <T> (this IObservable<T> source, IObservable<T> other) {
			return new Observable<T> (
                observer =>
                {
                    IDisposable d1 = null, dOther = null;
                    // ds starts as an empty placeholder so the error handlers can call Dispose
                    // before the real composite is built.
                    IDisposable ds = Disposable.Create(() => { });

                    // Values from other wait here until source completes, are then flushed in
                    // order, and afterwards pass straight through.
                    List<T> from_other = new List<T>();
                    // Shared by both sides: the first completion sets it, the second completes the
                    // observer. Example: if other completes first, source values still pass, and
                    // source completion flushes the buffer and then completes.
                    bool completed = false;

                    var o = Observer.Create<T>(x => { observer.OnNext(x); }, e => { observer.OnError(e); ds.Dispose(); },
                        () => { foreach (var x in from_other) observer.OnNext(x); from_other = null; if (completed) observer.OnCompleted(); completed = true; });

                    var oOther = Observer.Create<T>(x => { if (completed) observer.OnNext(x); else from_other.Add(x); }, e => { observer.OnError(e); ds.Dispose(); }, () =>
                        {
                            if (completed)
                                observer.OnCompleted();
                            completed = true;
                        });


                    // other is subscribed before source so that its early values are buffered
                    // rather than interleaved ahead of source.
                    dOther = other.Subscribe(oOther);
                    d1 = source.Subscribe(o);

                    ds = new CompositeDisposable(dOther, d1);

                    return ds;
                });
		}

		public static IObservable<T> TakeUntil<T, U> (this IObservable<T> source, IObservable<U> trigger) {
			return new Observable <T> (
				observer => {
					// source feeds the observer directly, so its values, errors and completion
					// pass through unchanged.
					var d = source.Subscribe(observer);
					IDisposable d1 = null;

                    // The trigger's first value completes the observer and disposes both
                    // subscriptions; d1 is checked because the trigger may fire before its own
                    // Subscribe returns.
                    d1 = trigger.Subscribe(x => { observer.OnCompleted(); d.Dispose(); if (d1 != null) d1.Dispose(); }, e => { observer.OnError(e); d.Dispose(); });

                    return new CompositeDisposable(d, d1);
                });
		}

		public static IObservable<T> TakeWhile <T> (this IObservable<T> source, Func<T, bool> pred) {
			return new Observable<T> (
				observer => {
					IDisposable d = null;
					// done becomes true at the first value failing pred; later values are dropped
					// and source completion is no longer forwarded.
					bool done = false;

                    d = source.Subscribe(x =>
                    {
                        if (!done) { if (!pred(x)) { done = true; observer.OnCompleted(); } else observer.OnNext(x); }

                        // d is still null when the source emits during its own Subscribe call;
                        // that case is handled once Subscribe returns.
                        if (done && d != null)
                            d.Dispose();
                    }, e => observer.OnError(e), () => { if (!done) observer.OnCompleted(); });
                    if (done) d.Dispose();

					return d;
				});
		}

		public static IObservable<T> Take <T> (this IObservable<T> source, int n) {
			// left is created per subscription, and left-- > 0 compares before decrementing. For n
			// = 2 the first two values pass (2 > 0, 1 > 0) and the third (0 > 0) completes; n = 0
			// completes on the first value.
			return new Observable<T> (observer => { int left = n; return source.TakeWhile (x => left-- > 0).Subscribe (observer); });
		}

		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) {
			return new Observable<T>(subscribe);
		}

		/// <summary>
		/// These overloads build an observer from the given callbacks; an omitted callback is null,
		/// so that notification, errors included, is ignored.
		/// </summary>
		public static IDisposable Subscribe <T> (this IObservable <T> observable, Action <T> next, Action <Exception> error, Action complete)
		{	
			return observable.Subscribe (Observer.Create<T>(next, error, complete));
		}

		public static IDisposable Subscribe <T> (this IObservable <T> observable, Action <T> next, Action <Exception> error)
		{	
			return observable.Subscribe (Observer.Create<T>(next, error, null));
		}

		public static IDisposable Subscribe <T> (this IObservable <T> observable, Action <T> next, Action complete)
		{	
			return observable.Subscribe (Observer.Create<T>(next, null, complete));
		}

		public static IDisposable Subscribe <T> (this IObservable <T> observable, Action <T> next)
		{	
			return observable.Subscribe (Observer.Create<T>(next, null, null));
		}
	}
}
