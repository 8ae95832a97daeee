/*
 * Holds a three-part dotted version number and converts it to and from text.
 */
using System;

public class Version 
{
	private int _series;
	private int _major;
	private int _minor;
	
	public Version(int series, int major, int minor)
	{
		_series = series;
		_major = major;
		_minor = minor;
	}
	
	public override string ToString()
	{
		return _series.ToString() + "." + _major.ToString() + "." + _minor.ToString();
	}
	
	public int series
	{
		get
		{
			return _series;
		}
	}
	
	public int major
	{
		get
		{
			return _major;
		}
	}
	
	public int minor
	{
		get
		{
			return _minor;
		}
	}
	
	/// <summary>
	/// Returns null for null, empty or non-three-part text ("1.2" gives null, "1.2.3" gives 1, 2,
	/// 3); a non-numeric part makes int.Parse throw.
	/// </summary>
	public static Version Parse(string versionString)
	{
		if (string.IsNullOrEmpty(versionString))
		{
			return null;
		}
		
		string[] splits = versionString.Split('.');
		
		if (splits.Length != 3)
		{
			return null;
		}
		
		return new Version(int.Parse(splits[0]), int.Parse(splits[1]), int.Parse(splits[2]));
	}
}
