/*
 * Tests StateMachine. Each event is set up with a from-state, null meaning the start, and a
 * to-state. Firing an event runs the old state's exit, the transition callback and the new state's
 * entry, and Update runs only the current state's update. An event set up for another state, an
 * unset event, setup after the first event and an event raised from inside a callback all throw
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class StateMachineTests
{
	enum S { A, B }
	enum E { Go, Back, Unused }

	[Fact]
	public void RunsExitTransitionEntryThenTheNewStatesUpdate()
	{
		var calls = new List<string>();
		var sm = new StateMachine<S, E>();
		sm.SetupState(S.A, () => calls.Add("enter A"), () => calls.Add("exit A"), () => calls.Add("update A"));
		sm.SetupState(S.B, () => calls.Add("enter B"), null, () => calls.Add("update B"));
		sm.SetupEvent(E.Go, null, S.A);
		sm.SetupEvent(E.Back, S.A, S.B, () => calls.Add("transition"));

		sm.Update();
		// Before any event there is no current state, so Update calls nothing.
		Assert.Null(sm.CurrentState);
		sm.Event(E.Go);
		sm.Update();
		sm.Event(E.Back);
		sm.Update();

		Assert.Equal(new[] { "enter A", "update A", "exit A", "transition", "enter B", "update B" }, calls);
		Assert.Equal(S.B, sm.CurrentState);
	}

	[Fact]
	public void RefusesUnknownTransitionsLateSetupAndEventsFromCallbacks()
	{
		var sm = new StateMachine<S, E>();
		sm.SetupState(S.A, null, null, null);
		sm.SetupEvent(E.Go, null, S.A);
		sm.Event(E.Go);
		Assert.Throws<InvalidOperationException>(() => sm.Event(E.Unused));
		// Go is only set up from the start, so firing it again once in A throws.
		Assert.Throws<InvalidOperationException>(() => sm.Event(E.Go));
		Assert.Throws<InvalidOperationException>(() => sm.SetupState(S.B, null, null, null));
		Assert.Throws<InvalidOperationException>(() => sm.SetupEvent(E.Back, S.A, S.B));

		var reentrant = new StateMachine<S, E>();
		reentrant.SetupState(S.A, () => reentrant.Event(E.Back), null, null);
		reentrant.SetupEvent(E.Go, null, S.A);
		reentrant.SetupEvent(E.Back, S.A, S.B);
		Assert.Throws<InvalidOperationException>(() => reentrant.Event(E.Go));
	}
}
