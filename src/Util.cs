using UnityEngine;

class Util
{
		//used to avoid the slow string + float operations and gc generation
		//assumes time is under 60 mins
		public static string formatTime (float time, bool showMinutes = true, bool showDecimals = true)
		{
				// Length is 2 for seconds, plus 3 for "mm:" and 3 for ".hh". For example, 75.456
				// with both flags gives " 1:15.45".
				int length = 2;
				if (showMinutes) {
						length += 3;
				}

				if (showDecimals) {
						length += 3;
				}
				char[] chars = new char[length];

				//convert time to numbers
				int wholeSeconds = (int)time;
				int minutes = wholeSeconds / 60;
				// Digits are truncated, not rounded, from the fractional part times 100.
				int tenths = (int)((time - wholeSeconds) * 100) / 10;
				int hundredths = (int)((time - wholeSeconds) * 100) % 10;
				// With showMinutes false, minutes are dropped rather than folded into seconds: 75
				// s shows as "15".
				wholeSeconds -= minutes * 60;
		
				//convert numbers to digits (handle unused initial characters)
				int minutesLeftDigit = minutes / 10;
				int minutesRightDigit = minutes - (minutesLeftDigit * 10);
				int secondsLeftDigit = wholeSeconds / 10;
				int secondsRightDigit = wholeSeconds - (secondsLeftDigit * 10);
		
				//build characters
				int charIndex = 0;
				if (showMinutes) {
						// A leading minutes zero becomes a space so the width stays fixed.
						chars [charIndex] = (char)((minutesLeftDigit == 0) ? ' ' : '0' + minutesLeftDigit);
						charIndex++;
						chars [charIndex] = (char)('0' + minutesRightDigit);
						charIndex++;
						chars [charIndex] = ':';
						charIndex++;
				}
		
				chars [charIndex] = (char)('0' + secondsLeftDigit);
				charIndex++;

				chars [charIndex] = (char)('0' + secondsRightDigit);
				charIndex++;
		
				if (showDecimals) {
						chars [charIndex] = '.';
						charIndex++;

						chars [charIndex] = (char)('0' + tenths);
						charIndex++;

						chars [charIndex] = (char)('0' + hundredths);
						charIndex++;
				}

				return new string (chars);
		}
}
