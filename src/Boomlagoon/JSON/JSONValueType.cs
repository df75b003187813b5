/*
 * Lists the kinds of value a parsed JSON element can hold.
 */
using System;

using Debug = UnityEngine.Debug;

namespace Boomlagoon.JSON
{
	public enum JSONValueType
	{
		String,
		Number,
		Object,
		Array,
		Boolean,
		Null
	}
}
