// Stand-in for SRDebugger's SROptionsPropertyChanged: the delegate of SROptions.PropertyChanged.
public delegate void SROptionsPropertyChanged(object sender, string propertyName);
