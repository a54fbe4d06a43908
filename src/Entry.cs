using UnityEngine;

/// <summary>
/// The empty default is always replaced by the constructor's argument, even when that argument is
/// null.
/// </summary>
public class Entry{
	public string name = string.Empty;
	
	//Create an entry object that has a reference to its name.
	public Entry(string Name){
		name = Name;
	}
}
