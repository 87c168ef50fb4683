/*
 * Tests the reactive operators by pushing values into subjects by hand and checking the order in
 * which subscribers see them. Most tests hand a sequence to Record, which logs each value, error
 * message and completion into the shared got list. The assertions then compare one list that holds
 * the exact interleaving of events. xUnit builds a new instance for each test, so got starts empty
 * every time.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Xunit;

namespace Reactive.Tests
{
	public class ObservableTests
	{
		List<string> got = new List<string> ();

		/// <summary>
		/// The subscription is never disposed, so it stays attached for as long as the source keeps
		/// emitting.
		/// </summary>
		void Record<T> (System.Reactive.IObservable<T> source) {
			source.Subscribe (x => got.Add (x.ToString ()), e => got.Add ("error " + e.Message), () => got.Add ("done"));
		}

		[Fact]
		public void SubjectHandsEventsToCurrentSubscribersUntilDisposed () {
			var s = new Subject<int> ();
			var first = new List<int> ();
			// Only the first subscriber is kept in d, so disposing it detaches that subscriber
			// alone while Record's subscriber still gets 2 and done.
			var d = s.Subscribe (x => first.Add (x));
			Record (s);
			s.OnNext (1);
			d.Dispose ();
			s.OnNext (2);
			s.OnCompleted ();
			Assert.Equal (new [] { 1 }, first);
			Assert.Equal (new [] { "1", "2", "done" }, got);
		}

		[Fact]
		public void CreateReturnAndNeverMakeSequences () {
			bool disposed = false;
			// The subscribe function runs at subscription and emits synchronously. Its returned
			// disposable sets disposed once the subscription is disposed.
			var created = Observable.Create<int> (o => { o.OnNext (1); o.OnCompleted (); return Disposable.Create (() => disposed = true); });
			created.Subscribe (x => got.Add (x.ToString ()), () => got.Add ("done")).Dispose ();
			Record (Observable.Return (2));
			// Never emits nothing, so the list ends with Return's 2 and done.
			Record (Observable.Never<int> ());
			Assert.True (disposed);
			Assert.Equal (new [] { "1", "done", "2", "done" }, got);
		}

		[Fact]
		public void SubscribeSkipsTheCallbacksLeftOut () {
			var s = new Subject<int> ();
			s.Subscribe (x => got.Add ("next"));
			s.Subscribe (x => { }, e => got.Add ("error"));
			s.Subscribe (x => { }, () => got.Add ("done"));
			s.Subscribe (Observer.Create<int> (x => { }, e => got.Add ("observer error"), () => got.Add ("observer done")));
			s.OnNext (1);
			s.OnError (new Exception ());
			s.OnCompleted ();
			// The subject still passes OnCompleted after OnError, and the subscriber without an
			// error callback logs nothing for it. So both errors come first, then both
			// completions, each in subscription order.
			Assert.Equal (new [] { "next", "error", "observer error", "done", "observer done" }, got);
		}

		[Fact]
		public void WhereAndSelectWorkThroughQuerySyntax () {
			var s = new Subject<int> ();
			// The query becomes Where then Select: 1 is dropped and 2 becomes 20.
			Record (from x in s where x % 2 == 0 select x * 10);
			s.OnNext (1);
			s.OnNext (2);
			s.OnCompleted ();
			Assert.Equal (new [] { "20", "done" }, got);
		}

		[Fact]
		public void ErrorReachesTheSubscriberThroughSelectAndWhere () {
			var s = new Subject<int> ();
			Record (s.Where (x => true).Select (x => x));
			s.OnError (new Exception ("boom"));
			Assert.Equal (new [] { "error boom" }, got);
		}

		[Fact]
		public void MergeOfTwoCompletesOnlyOnceBothHaveCompleted () {
			var a = new Subject<int> ();
			var b = new Subject<int> ();
			Record (a.Merge (b));
			a.OnNext (1);
			b.OnNext (2);
			a.OnCompleted ();
			// This marker sits between the two completions to show that done waits for b.
			got.Add ("a completed");
			b.OnCompleted ();
			Assert.Equal (new [] { "1", "2", "a completed", "done" }, got);
		}

		[Theory]
		[InlineData (true)]
		[InlineData (false)]
		public void MergeOfSequencesCompletesOnceOuterAndInnerHaveCompleted (bool outerLast) {
			var outer = new Subject<System.Reactive.IObservable<int>> ();
			var inner = new Subject<int> ();
			// In both orders, done comes only after whichever of outer and inner completes second.
			Record (outer.Merge ());
			outer.OnNext (inner);
			inner.OnNext (1);
			if (outerLast) {
				inner.OnCompleted ();
				outer.OnCompleted ();
			} else {
				outer.OnCompleted ();
				inner.OnCompleted ();
			}
			Assert.Equal (new [] { "1", "done" }, got);
		}

		[Fact]
		public void DisposingMergeOfSequencesDetachesTheInnerOnes () {
			var outer = new Subject<System.Reactive.IObservable<int>> ();
			var inner = new Subject<int> ();
			var d = outer.Merge ().Subscribe (x => got.Add (x.ToString ()));
			outer.OnNext (inner);
			// Disposing the merged subscription also detaches the inner one, so inner's later 1 is
			// never logged.
			d.Dispose ();
			inner.OnNext (1);
			Assert.Empty (got);
		}

		[Fact]
		public void SelectManyMergesTheSequenceOfEachValue () {
			var s = new Subject<int> ();
			// Each inner Return completes at once, but done waits for s itself to complete.
			Record (Observable.SelectMany (s, x => Observable.Return (x * 2)));
			s.OnNext (1);
			s.OnNext (2);
			s.OnCompleted ();
			Assert.Equal (new [] { "2", "4", "done" }, got);
		}

		[Fact]
		public void ConcatHoldsBackTheSecondUntilTheFirstCompletes () {
			var a = new Subject<int> ();
			var b = new Subject<int> ();
			Record (a.Concat (b));
			// b's 2 arrives before a's 1 yet is expected after it, so b's values are held until a
			// completes. After that, 3 passes straight through.
			b.OnNext (2);
			a.OnNext (1);
			a.OnCompleted ();
			b.OnNext (3);
			got.Add ("b not completed");
			b.OnCompleted ();
			Assert.Equal (new [] { "1", "2", "3", "b not completed", "done" }, got);
		}

		[Fact]
		public void TakeUntilCompletesWhenTheTriggerFires () {
			var s = new Subject<int> ();
			var trigger = new Subject<string> ();
			Record (s.TakeUntil (trigger));
			s.OnNext (1);
			// The trigger's value ends the sequence, so the later 2 is dropped.
			trigger.OnNext ("stop");
			s.OnNext (2);
			Assert.Equal (new [] { "1", "done" }, got);
		}

		[Fact]
		public void TakeWhileCompletesAtTheFirstValueThatFails () {
			var s = new Subject<int> ();
			Record (s.TakeWhile (x => x < 3));
			s.OnNext (1);
			s.OnNext (3);
			s.OnNext (2);
			// 5 fails the test at once, so this sequence logs done before the disposal of its
			// source subscription logs disposed.
			Record (Observable.Create<int> (o => { o.OnNext (5); o.OnCompleted (); return Disposable.Create (() => got.Add ("disposed")); }).TakeWhile (x => x < 3));
			Assert.Equal (new [] { "1", "done", "done", "disposed" }, got);
		}

		[Fact]
		public void TakePassesTheFirstValuesThenCompletes () {
			var s = new Subject<int> ();
			var take = s.Take (2);
			Record (take);
			// Each subscription to the same Take keeps its own count, so values interleave per
			// subscriber and both complete after 2.
			Record (take);
			s.OnNext (1);
			s.OnNext (2);
			s.OnNext (3);
			Assert.Equal (new [] { "1", "1", "2", "2", "done", "done" }, got);
		}

		[Fact]
		public void PublishDeliversOnlyBetweenConnectAndItsDisposal () {
			var s = new Subject<int> ();
			var published = s.Publish ();
			Record (published);
			s.OnNext (1);
			var connection = published.Connect ();
			s.OnNext (2);
			connection.Dispose ();
			s.OnNext (3);
			// 1 is lost before Connect, 3 after the disposal, and no done is logged.
			Assert.Equal (new [] { "2" }, got);
		}

		[Fact]
		public void CompositeDisposableDisposesEachOfItsParts () {
			var d = new CompositeDisposable (Disposable.Create (() => got.Add ("a")), Disposable.Create (() => got.Add ("b")));
			d.Dispose ();
			Assert.Equal (new [] { "a", "b" }, got);
		}
	}
}
