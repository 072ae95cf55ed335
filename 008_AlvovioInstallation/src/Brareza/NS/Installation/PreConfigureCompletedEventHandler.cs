namespace Brareza.NS.Installation {
    
    
    /// <summary>
    /// Called when the asynchronous PreConfigure call of NSConfigurationWebServiceProxy ends.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    public delegate void PreConfigureCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);
}
