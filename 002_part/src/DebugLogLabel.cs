/*
 * Captures every Unity log message as separate lines and shows a window of them in a label that a
 * one-finger vertical drag scrolls. The log callback only appends lines and flags a redraw, while
 * LateUpdate handles the touch scrolling and redraws.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugLogLabel : MonoBehaviour
{
	private UISysFontLabel label;
	/// <summary>
	/// Grows with every logged line; nothing here removes entries.
	/// </summary>
	private List<string> logs = new List<string>();
	float screen_width = 960.0f;
	float screen_height = 640.0f;
	int start_index = 0;
	float old_touch_y;
	int touch_flag;
	bool bNeedUpdate;
	int touching_frame;
	
	void Awake()
	{
		label = gameObject.AddComponent<UISysFontLabel>();
		label.FontSize = 13;
		label.Alignment = SysFont.Alignment.Left;
		label.pivot = UIWidget.Pivot.TopLeft;
		label.color = Color.black;
		label.IsMultiLine = true;
		label.MaxWidthPixels = (int)screen_width;
		label.MaxHeightPixels = 999999;

		Application.RegisterLogCallback( LogCallbackDelegate );
		touch_flag = 0;
		old_touch_y = 0.0f;
	}

	void LogCallbackDelegate(string _logString, string _stackTrace, LogType _type)
	{
		string[] __splittedStr;
		// Multi-line messages are split so scrolling moves one text line at a time; the stack
		// trace is not stored.
		__splittedStr = _logString.Split ('\n');
		logs.AddRange( __splittedStr );
		bNeedUpdate = true;
	}

	void LogUpdate()
	{
		bNeedUpdate = false;
		label.Text = string.Empty;
		// 640 / 13 gives 49 lines shown from start_index, matching the 13-point font.
		for ( int i=start_index; i<start_index+(int)(screen_height/13.0f); i++) {
			if ( i >= logs.Count ) {
				break;
			}
			label.Text += logs[i] + "\n";
		}
		label.MakePixelPerfect();
	}

	void LateUpdate()
	{
		switch( touch_flag ) {
		case 0:
			if( Input.touchCount != 1 ) {
				return;
			}
			Touch t1 = Input.touches[0];
			old_touch_y = t1.position.y;
			touch_flag = 1;
			touching_frame = 0;
			break;
			
		case 1:
			if( Input.touchCount != 1 ) {
				touch_flag = 0;
				return;
			}
			Touch t2 = Input.touches[0];
			float new_touch_y = t2.position.y;

			// Moves of 4 pixels or less are ignored. After more than 10 moving frames in one
			// touch, each further moving frame jumps 10 lines and old_touch_y stops updating, so a
			// held drag keeps scrolling.
			if( Mathf.Abs( new_touch_y - old_touch_y ) > 4.0 ) {
				touching_frame++;
				if( touching_frame > 10 ) {
					// Dragging up, with y increasing, moves forward through the log; start_index
					// is clamped at 0.
					if( new_touch_y - old_touch_y > 0.0f ) {
						start_index += 10;
					} else {
						start_index -= 10;
						if( start_index < 0 ) {
							start_index = 0;
						}
					}
				} else {
					if( new_touch_y - old_touch_y > 0.0f ) {
						start_index += 1;
					} else {
						start_index -= 1;
						if( start_index < 0 ) {
							start_index = 0;
						}
					}
					old_touch_y = new_touch_y;
				}
				LogUpdate();
			}
			break;
		}
		if( bNeedUpdate ) {
			LogUpdate();
		}
	}
}
