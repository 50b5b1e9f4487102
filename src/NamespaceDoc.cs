namespace WELROTRO.EtecSdkUIPlugInDemo
{
	/// <summary>
	/// This is just for the intellisense support of the eteC framework.
	/// If this namespace's doc is not found the help for the namespace 
	/// forwarding will not be shown to the eteC IDE.
	/// </summary>
	[System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
	internal class NamespaceDoc
	{
		/// <summary>
		/// Empty on purpose; the class holds no state and carries only the documentation above.
		/// </summary>
		public NamespaceDoc()
		{
		}
	}
}
