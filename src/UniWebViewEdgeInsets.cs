using UnityEngine;
using System;

// This is the helper class which is used by UniWebView event system.
[Serializable]
public class UniWebViewEdgeInsets {

	// The top inset
	public int top;

	// The left inset
	public int left;

	// The bottom inset
	public int bottom;

	// The right inset
	public int right;

	/// <summary>
	/// Init the edge insets.
	/// </summary>
	/// <param name="aTop">the top inset.</param>
	/// <param name="aLeft">the left inset.</param>
	/// <param name="aBottom">the bottom inset.</param>
	/// <param name="aRight">the right inset.</param>
	public UniWebViewEdgeInsets (int aTop, int aLeft, int aBottom, int aRight) {
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}

	public override int GetHashCode()
	{
		// Insets with the same sum share a hash, for example (1,2,0,0) and (3,0,0,0). Equals still
		// compares each side.
		return (top + left + bottom + right).GetHashCode();
	}
	
	public override bool Equals( object obj )
	{
		// The exact runtime type must match, so a subclass instance never equals a base instance.
		if( obj == null || GetType() != obj.GetType() )
		{
			return false;
		}
		
		UniWebViewEdgeInsets another = (UniWebViewEdgeInsets)obj;
		return (top == another.top) && (left == another.left) && (bottom == another.bottom) && (right == another.right);
	}
	
	public static bool operator == (UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2)
	{
		// Checks by reference to avoid calling this operator again; two nulls count as equal.
		if (object.ReferenceEquals(inset1, null))
		{
			return object.ReferenceEquals(inset2, null);
		}
		return inset1.Equals(inset2);
	}
	
	public static bool operator != (UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2)
	{
		return !(inset1 == inset2);
	}
}
