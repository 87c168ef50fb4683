/*
 * Prints even numbers and words merged from two subjects: even 2, hello, even 4, then completed
 * after both subjects finish.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

var numbers = new Subject<int> ();
var words = new Subject<string> ();

numbers.Where (x => x % 2 == 0).Select (x => "even " + x)
	.Merge (words)
	.Subscribe (x => Console.WriteLine (x), () => Console.WriteLine ("completed"));

numbers.OnNext (1);
numbers.OnNext (2);
words.OnNext ("hello");
numbers.OnNext (4);
numbers.OnCompleted ();
words.OnCompleted ();
