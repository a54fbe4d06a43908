public static class UtilStrings {
	/**
	* Trims whitespace from the beginning and end of the string;
	* a null or empty string becomes "".
	*/
	public static string TrimSpace(string untrimmed) {
		if (string.IsNullOrEmpty(untrimmed)) {
			return string.Empty;
		}
		// Trim also strips tabs and newlines, not only spaces.
		return untrimmed.Trim();
	}
}
