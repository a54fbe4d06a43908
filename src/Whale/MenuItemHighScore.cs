/*
 * Fetches a stored run for replay. Activation plays the sound and, only when analytics are
 * enabled, posts the player and match ids taken from value. It parses the reply into a Recording
 * of color, player frames and hook frames, hands it to GlobalPersistent and loads the level saved
 * under selectedLevel. Each section of the binary reply is bounds-checked first, and a short reply
 * stops with a log message. A line-based text layout is also parsed when loadAsBytes is false.
 * Network errors are only logged, and the current scene stays.
 */
using UnityEngine;
using System;
using System.Text;
using System.Globalization;
using System.Collections;

namespace Whale
{
	public class MenuItemHighScore : MenuItem {
		/// <summary>
		/// Byte widths of the Int32 and Single values read with BitConverter.
		/// </summary>
		public const int INT_SIZE = 4;
		public const int FLOAT_SIZE = 4;
		private bool loadAsBytes = true;
		
		public override void activated ()
		{
			base.activated ();
			
			StartCoroutine(downloadRecordingData());
		}
		
		IEnumerator downloadRecordingData()
		{
			if(!GlobalPersistent.instance.analyticsEnabled) yield break;
			
			WWWForm form = new WWWForm();
			
			
			// value is expected as player id, underscore, match id; without an underscore, ids[1]
			// throws IndexOutOfRangeException.
			string[] ids = value.Split('_');
			
			form.AddField("player_id",ids[0]);
			form.AddField("match_id",ids[1]);
			
			WWW w = new WWW("http://recordings.example/services/getRecording.php",form);
			// Yielding the WWW suspends the coroutine until the request finishes or fails.
			yield return w;
			
			if(!String.IsNullOrEmpty(w.error))
			{
				Debug.Log(w.error);
			}else{
				Recording newRecording = new Recording();
				// Load new Recording Data
				
				if(loadAsBytes)
				{
					byte[] data = w.bytes;
					int offset = 0;
					
					// The header holds three color floats and the player frame count, 16 bytes in
					// all.
					if(!hasBytes(data, offset, 3*FLOAT_SIZE + INT_SIZE))
					{
						Debug.Log("Recording data is incomplete");
						yield break;
					}
					
					// read color
					float r = BitConverter.ToSingle(data, offset); offset += FLOAT_SIZE;
					float g = BitConverter.ToSingle(data, offset); offset += FLOAT_SIZE;
					float b = BitConverter.ToSingle(data, offset); offset += FLOAT_SIZE;
					
					// BitConverter reads in the machine's byte order; alpha defaults to 1, so the
					// color is opaque.
					newRecording.playerColor = new Color(r,g,b);
					
					// read player frame size
					
					int numPlayerFrames = BitConverter.ToInt32(data, offset); offset+=INT_SIZE;
					
					// The check covers every player frame plus the 4-byte hook count after them,
					// and the long product keeps a huge count from overflowing. For example, with
					// 20-byte frames, 3 frames at offset 16 need 64 more bytes.
					if(numPlayerFrames < 0 || !hasBytes(data, offset, (long)numPlayerFrames*PlayerFrame.BYTE_SIZE + INT_SIZE))
					{
						Debug.Log("Recording data is incomplete");
						yield break;
					}
					
					// read player frames
					for(int i=0;i<numPlayerFrames;i++)
					{
						// read 1 frame
						PlayerFrame frame = new PlayerFrame(data, offset);
						// Each frame constructor reads at offset, and adding BYTE_SIZE steps to
						// the next record.
						offset += PlayerFrame.BYTE_SIZE;
						newRecording.playerFrames.Add(frame);
					}
					
					// read Number of Hook Frames
					int numHookFrames = BitConverter.ToInt32(data, offset); offset += INT_SIZE;
					Debug.Log("number of hook frames "+numHookFrames);
					
					// Hook frames are the last section, so only their total is checked, and any
					// trailing bytes are ignored.
					if(numHookFrames < 0 || !hasBytes(data, offset, (long)numHookFrames*HookFrame.BYTE_SIZE))
					{
						Debug.Log("Recording data is incomplete");
						yield break;
					}
					
					// read Hook Frames
					for(int i=0;i<numHookFrames;i++)
					{
						HookFrame frame = new HookFrame(data, offset);
						offset += HookFrame.BYTE_SIZE;
						newRecording.hookFrames.Add(frame);
					}
				}else{
					// Text layout: a comma-separated color line, then player frame lines, one
					// empty line, then hook frame lines.
					string[] lines = w.text.Split('\n');
					
					int i=0;
					
					bool readingPlayer = true;
					
					foreach(string line in lines)
					{
						if(i == 0)
						{
							string[] c = line.Split(',');
							// InvariantCulture makes a dot the decimal separator whatever the
							// system locale.
							newRecording.playerColor = new Color(float.Parse(c[0], CultureInfo.InvariantCulture), float.Parse(c[1], CultureInfo.InvariantCulture), float.Parse(c[2], CultureInfo.InvariantCulture));
							i++;
							continue;
						}
						
					
						if(readingPlayer)
						{
							
							// The first empty line ends the player section; later empty lines,
							// such as a trailing newline, are skipped.
							if(line == string.Empty)
							{
								readingPlayer = false;
								continue;
							}
							
							
							PlayerFrame newFrame = new PlayerFrame(line);
							
							newRecording.playerFrames.Add(newFrame);
						}else
						{
							if(line == string.Empty)
							{
								continue;
							}
							HookFrame newFrame = new HookFrame(line);
							
							
							newRecording.hookFrames.Add(newFrame);
						}
						i++;
					}
				}
				
				GlobalPersistent globalPersistent = FindObjectOfType(typeof(GlobalPersistent)) as GlobalPersistent;
				globalPersistent.highScoreRecording = newRecording;
				Debug.Log("Setting high score recording");
				if(GameObject.Find("MenuMusic"))
				{
					Destroy(GameObject.Find("MenuMusic"));
				}
				
				Application.LoadLevel(PlayerPrefs.GetString("selectedLevel"));
			}
			
		}
		
		/// <summary>
		/// True only when data exists and the range from offset to offset+count lies inside it; the
		/// sum is done in long so large counts cannot wrap. For example, with 16 bytes, offset 0
		/// and count 16 pass, but count 17 fails.
		/// </summary>
		private static bool hasBytes(byte[] data, int offset, long count)
		{
			return data != null && offset >= 0 && count >= 0 && (long)offset + count <= data.Length;
		}
	}
}
