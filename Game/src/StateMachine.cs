/*
 * Drives a finite state machine whose states and events are two enum types. States get optional
 * entry, exit and update callbacks, and each event maps a start state to a target state with an
 * optional transition callback. All SetupState and SetupEvent calls must come before the first
 * Update or Event, which freezes the setup. Event looks up the transition for the current state
 * and runs the exit, transition and entry callbacks in that order; after that, Update keeps
 * calling the new state's update callback. The machine starts with no state, so the first event
 * needs a transition registered with a null start state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Debug = UnityEngine.Debug;

/**
 * A simple Finite State Machine
 * 
 * Call Update in your update loop.
 */
public class StateMachine<StateEnum, EventEnum>
    where StateEnum : struct, IConvertible
    where EventEnum : struct, IConvertible
{
    public delegate void UpdateFunction();
    public delegate void EntryFunction();
    public delegate void ExitFunction();
    public delegate void StateChangeFunction();

    public bool VerboseLogging
    {
        get { return verboseLogging; }
        set { verboseLogging = value; }
    }

    public UnityEngine.Object LoggingObject
    {
        get { return loggingObject; }
        set { loggingObject = value; }
    }

    /// <summary>
    /// Null until the first transition has run.
    /// </summary>
    public StateEnum? CurrentState { get { return currentState; } }
    
    private class TransitionInformation
    {
        public StateChangeFunction stateChangeFunction;
        public StateEnum desiredState;

        public TransitionInformation(StateEnum desiredState, StateChangeFunction stateChangeFunction)
        {
            this.desiredState = desiredState;
            this.stateChangeFunction = stateChangeFunction;
        }
    }

    private bool verboseLogging = false;
    private UnityEngine.Object loggingObject = null;

    /* States are required to have update functions, but the other two functions are optional */
    private Dictionary<StateEnum, UpdateFunction> updateFunctions = new Dictionary<StateEnum, UpdateFunction>();
    private Dictionary<StateEnum, EntryFunction> entryFunctions = new Dictionary<StateEnum, EntryFunction>();
    private Dictionary<StateEnum, ExitFunction> exitFunctions = new Dictionary<StateEnum, ExitFunction>();

    /* Map event enums to a mapping of states to their transition information.
     * Note that the null nullable type still gets used for giving a default state.
     * I'd have the state as the primary key, but dictionaries as values are apparently
     * really slow... */
    private Dictionary<EventEnum, Dictionary<int, TransitionInformation>> eventInformation
            = new Dictionary<EventEnum, Dictionary<int, TransitionInformation>>();

    private StateEnum? currentState = null;
    private UpdateFunction currentUpdateFunction = null;
    /// <summary>
    /// Set while the exit, transition and entry callbacks run, so Event can refuse to be called
    /// from them.
    /// </summary>
    private bool currentlyChangingEvent = false;

    /// <summary>
    /// Becomes true on the first Update or Event and never resets; after that, the setup calls
    /// throw.
    /// </summary>
    private bool isFinalized = false;

    static StateMachine()
    {
        // Runs once per closed generic type; a failure here shows up as a
        // TypeInitializationException on first use of that type.
        if (!typeof(StateEnum).IsEnum) {
            throw new ArgumentException(StateMachineType + ": StateEnum must be an enum type");
        }

        if (!typeof(EventEnum).IsEnum) {
            throw new ArgumentException(StateMachineType + ": EventEnum must be an enum type");
        }
    }

    private static string StateMachineType
    {
        get { return "StateMachine< " + typeof(StateEnum) + ", " + typeof(EventEnum) + " >"; }
    }

    public void SetupState(StateEnum state, EntryFunction EntryFunction, ExitFunction ExitFunction, UpdateFunction UpdateFunction)
    {
        if (isFinalized)
            throw new InvalidOperationException(StateMachineType + " can't SetupState after isFinalized");

        // Once any callback of a state is registered, a second SetupState for that state throws;
        // null callbacks are simply not stored.
        if (entryFunctions.ContainsKey(state) || updateFunctions.ContainsKey(state) || exitFunctions.ContainsKey(state))
            throw new InvalidOperationException(StateMachineType + ": State " + state + " already has some functions defined");
        if (EntryFunction != null)
            entryFunctions.Add(state, EntryFunction);
        if (ExitFunction != null)
            exitFunctions.Add(state, ExitFunction);
        if (UpdateFunction != null)
            updateFunctions.Add(state, UpdateFunction);
    }

    /**
     * Set desired state to null to transition to a 'default', unspecified state.
     * Setting the start state to null will create a transition for the first event to occur.
     * (This probably doesn't need to exist, honestly)
     */
    public void SetupEvent(EventEnum transitionEvent, StateEnum? fromState, StateEnum toState,
                            StateChangeFunction callbackFunction = null)
    {
        if (isFinalized)
            throw new InvalidOperationException(StateMachineType + " can't SetupEvent after isFinalized");

        if (!eventInformation.ContainsKey(transitionEvent))
        {
            eventInformation.Add(transitionEvent, new Dictionary<int, TransitionInformation>());
        }
        Dictionary<int, TransitionInformation> startStateToTransition = eventInformation[transitionEvent];

        // Each event allows one transition per start state; a null start state is stored under
        // int.MinValue, so it matches only while the machine has no current state.
        if (startStateToTransition.ContainsKey(StateEnumWrapper(fromState)))
        {
            throw new InvalidOperationException(StateMachineType + " already has event " + transitionEvent + " from state " + fromState + " defined.");
        }

        startStateToTransition.Add(StateEnumWrapper(fromState), 
                                    new TransitionInformation(toState, callbackFunction));
    }

    /**
     * ! Don't call StateMachine's functions from a Update, Entry, or Exit function ! 
     */
    public void Update()
    {
        isFinalized = true;
        // Calls whichever update callback SetState chose last; before the first transition nothing
        // runs.
        if (currentUpdateFunction != null) currentUpdateFunction();
    }

    /**
     * ! Don't call StateMachine's functions from a Update, Entry, or Exit function ! 
     */
    public void Event(EventEnum theEvent)
    {
        isFinalized = true;

        if (currentlyChangingEvent)
            throw new InvalidOperationException(StateMachineType + " can't call Event from a Entry, Exit, or Transition function!");

        // Having an event be in the enum and not have any defined transitions is somewhat bad.
        bool foundTransition = false;
        Dictionary<int, TransitionInformation> startStateToTransition;
        TransitionInformation transitionInformation;
        // If this event has no transition from the current state, the call throws rather than
        // being ignored.
        if (eventInformation.TryGetValue(theEvent, out startStateToTransition)
            && startStateToTransition.TryGetValue(StateEnumWrapper(currentState), out transitionInformation))
        {
            SetState(transitionInformation.desiredState, transitionInformation.stateChangeFunction);
            foundTransition = true;
        }

        if (!foundTransition)
        {
            throw new InvalidOperationException(StateMachineType + ": Event " + theEvent + " couldn't transition from state " + currentState);
        }
    }

    private void SetState(StateEnum newState, StateChangeFunction stateChangeFunction)
    {
        if (VerboseLogging)
        {
            string logMessage = "Transition from state " + currentState + " to state " + newState;
            if (LoggingObject != null)
                Debug.Log(LoggingObject.name + ": " + logMessage, LoggingObject);
            else
                Debug.Log(logMessage);
        }

        currentlyChangingEvent = true;

        ExitFunction exitFunction;
        // The old state's exit callback runs before the transition callback, and the new state's
        // entry callback runs after currentState has changed, so entry code already sees the new
        // state.
        if (currentState != null && exitFunctions.TryGetValue(currentState.Value, out exitFunction))
        {
            exitFunction();
        }

        if (stateChangeFunction != null) stateChangeFunction();

        currentState = newState;

        EntryFunction entryFunction;
        if (entryFunctions.TryGetValue(newState, out entryFunction))
        {
            entryFunction();
        }

        currentlyChangingEvent = false;

        // The update callback is looked up after entry; for a state without one, Update does
        // nothing.
        if (!updateFunctions.TryGetValue(newState, out currentUpdateFunction))
        {
            currentUpdateFunction = null;
        }
    }

    private int StateEnumWrapper(StateEnum? state)
    {
        // int.MinValue is kept for the null state, which is why an enum member with that value is
        // rejected below.
        if (state == null)
            return int.MinValue;

        // Convert.ToInt32 reads the enum's underlying value, so a member declared as 3 becomes key
        // 3.
        int val = Convert.ToInt32(state.Value);
        if (val == int.MinValue)
        {
            throw new ArgumentException("StateEnumWrapper doesn't support enumerated types that have a value of " + val);
        }
        return val;
    }
}
