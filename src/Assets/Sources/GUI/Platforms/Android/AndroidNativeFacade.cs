using UnityEngine;

public class AndroidNativeFacade : System.IDisposable {
	
	/// <summary>
	/// Each instance holds its own Java class reference. NativeExtern keeps one instance in a
	/// private static field and never calls Dispose on it, so that reference stays valid.
	/// </summary>
	public AndroidJavaClass cls_AndroidNativeFacade = new AndroidJavaClass("com.elrira.rocketfox.AndroidNativeFacade");
	
	public AndroidNativeFacade() {
		
	}
	
	public void DoCall() {
		cls_AndroidNativeFacade.CallStatic("JF_CallOne");
	}
	
	/// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or
    /// resetting unmanaged resources.
    /// </summary>
    /// <remarks>
    ///	This method is dangerous. If it is called the referece to the Java object becomes invalid.
    ///	If you want to call methods on this class once, this may be useful but
    ///	don't try to hold the object after this.
    ///	</remarks>
    public void Dispose ()
    {
        cls_AndroidNativeFacade.Dispose ();
    }
}
