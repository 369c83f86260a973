/*
 * Builds its own per-frame touch list from Unity's raw touches and publishes it through the static
 * Touches class. Each Update matches last frame's tracked touches to the current ones by fingerId
 * and works out every phase itself. A finger seen for the first time is Began. A finger still
 * present is Stationary if its position is unchanged, otherwise Moved. A finger that has vanished
 * is reported as Ended for exactly one frame, then dropped. Other scripts read Touches.touches and
 * Touches.touchCount, which a TouchHandler must refresh each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public struct FakeTouch
{
	public int            fingerId;
	public Vector2        position;
	public Vector2        deltaPosition;
	public float         deltaTime;
	public int            tapCount;
	public TouchPhase    phase;
	public Touch realTouch;

	public FakeTouch(int id, Vector2 pos, Vector2 dPos, float dTime, int taps, TouchPhase tPhase, Touch touch)
	{
		fingerId      = id;
		position      = pos;
		deltaPosition = dPos;
		deltaTime     = dTime;
		tapCount      = taps;
		phase         = tPhase;
		realTouch     = touch;
	}
}

public class TouchHandler : MonoBehaviour
{
	private int _Index;
	private FakeTouch[] _InitTouchArray;

	public int            tapCount;
	public TouchPhase    phase;
	public Touch realTouch;

	private List<bool> _UsedTouchesList = new List<bool>();
	private List<FakeTouch> _OldTouchesList = new List<FakeTouch>();
	private List<FakeTouch> _TouchList = new List<FakeTouch>();
	private List<Touch> _NewTouchesList = new List<Touch>();

	void Start()
	{
		// Publishing an empty array here lets readers of Touches see zero touches rather than null
		// before the first Update.
		Touches.touches = new FakeTouch[0];
		Touches.touchCount = 0;
		_InitTouchArray = new FakeTouch[100];
	}

	void Update()
	{
		// Clear lists without causing memory leaks
		ClearLists();

		_OldTouchesList.AddRange(Touches.touches);

		_NewTouchesList.AddRange(Input.touches);
		// One flag per current touch, all false, marking which ones get matched to an old touch.
		_UsedTouchesList.AddRange(new bool[_NewTouchesList.Count]);

		// Filling the list with 100 default entries lets the loops below assign by index, so one
		// frame can hold at most 100 tracked and new touches together.
		_TouchList.AddRange(_InitTouchArray);
		_Index = 0;

		// First check our old touches for updates
		for (int oldTouch = 0; oldTouch < _OldTouchesList.Count; oldTouch++)
		{
			// Touch Ended, don't need to care about this Touch anymore
			if (_OldTouchesList[oldTouch].phase == TouchPhase.Ended)
			{
				// A touch already reported Ended last frame is dropped here, so Ended appears for
				// only one frame.
				continue;
			}

			bool touchEnded = true;
			// Loop through our new touches to update all the old touches
			for (int newTouch = 0; newTouch < _NewTouchesList.Count; newTouch++)
			{
				// A touch was either updated or held, update it's values
				if (_OldTouchesList[oldTouch].fingerId == _NewTouchesList[newTouch].fingerId)
				{
					_TouchList[_Index] = UpdateTouch(_OldTouchesList[oldTouch], _NewTouchesList[newTouch]);
					_Index++;
					_UsedTouchesList[newTouch] = true;
					touchEnded = false;
					break;
				}
			}
            
			// This touch was no longer in our new touches so it has to have ended
			if (touchEnded)
			{
				// The ended entry keeps the old touch's last position and data.
				_TouchList[_Index] = EndTouch(_OldTouchesList[oldTouch]);
				_Index++;
			}
		}

		// Now check our new touches for touches we don't currently know about
		for (int newTouch = 0; newTouch < _NewTouchesList.Count; newTouch++)
		{
			// New unused touch!
			if (!_UsedTouchesList[newTouch])
			{
				// Unity's own phase on the touch is not consulted; any unmatched finger starts as
				// Began.
				_TouchList[_Index] = StartTouch(_NewTouchesList[newTouch]);
				_Index++;
			}
		}

		// Copying into an array sized to the real count keeps the padding entries out of what is
		// published.
		Touches.touches = new FakeTouch[_Index];
		for (int i = 0; i < _Index; i++)
		{
			Touches.touches[i] = _TouchList[i];
		}
		Touches.touchCount = _Index;
	}

	private void ClearLists()
	{
		_OldTouchesList.Clear();
		_NewTouchesList.Clear();
		_UsedTouchesList.Clear();
		_TouchList.Clear();
	}

	private FakeTouch StartTouch(Touch newTouch)
	{
		return new FakeTouch(
			newTouch.fingerId,
			newTouch.position,
			newTouch.deltaPosition,
			newTouch.deltaTime,
			newTouch.tapCount, 
			TouchPhase.Began,
			newTouch);
	}

	private FakeTouch UpdateTouch(FakeTouch oldTouch, Touch newTouch)
	{
		// No movement.. stationary
		TouchPhase touchPhase;
		// Example: a finger at (120,300) last frame and (120,300) now is Stationary; at (121,300)
		// it is Moved, since any change counts.
		if (oldTouch.position == newTouch.position)
		{
			touchPhase = TouchPhase.Stationary;
		}
		// Yay! We've moved!
		else
		{
			touchPhase = TouchPhase.Moved;
		}

		return new FakeTouch(
			newTouch.fingerId,
			newTouch.position,
			newTouch.deltaPosition,
			newTouch.deltaTime,
			newTouch.tapCount, 
			touchPhase,
			newTouch);
	}

	private FakeTouch EndTouch(FakeTouch oldTouch)
	{
		// We want to destroy our current touch, but we can't edit the ACTUAL touch from Unity
		// so instead we're going to lie to our own little mock system of touches and 
		// destroy -their- touches instead
		return new FakeTouch(
			oldTouch.fingerId,
			oldTouch.position,
			oldTouch.deltaPosition,
			oldTouch.deltaTime, 
			oldTouch.tapCount, 
			TouchPhase.Ended,
			oldTouch.realTouch);
	}
}

public static class Touches
{
	public static FakeTouch[] touches;
	public static int touchCount;

	public static FakeTouch GetTouch(int index)
	{
		// An index past the array returns a default FakeTouch (fingerId 0, zero position, phase
		// Began) rather than throwing.
		if (index < touches.Length)
		{
			return touches[index];
		}
		return new FakeTouch();
	}
}
