// Stand-in for Prime31's shared utilities (Prime31.Utils, Prime31.HTTPVerb).
using UnityEngine;

namespace Prime31
{
	public enum HTTPVerb { GET }

	public static class Utils
	{
		public static void logObject(object obj)
		{
			Debug.Log("Prime31.Utils.logObject " + obj);
		}
	}
}
