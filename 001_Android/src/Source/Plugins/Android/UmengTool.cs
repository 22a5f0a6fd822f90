/*
 * Passes the wrapper name "Unity" and version "1.3" to a Java class given as an object.
 */
using UnityEngine;



namespace Umeng
{
	public class UmengTool
	{
		private const string version = "1.3";
		public static void Init(object mobclickAgent)
		{
				
				// The cast throws InvalidCastException unless the argument is an AndroidJavaClass.
				AndroidJavaClass cls_agent = (AndroidJavaClass)mobclickAgent;
				cls_agent.CallStatic("setWrapper", "Unity", version);
			
		}
		
	}
	
}
