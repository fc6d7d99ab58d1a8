/// <summary>
/// This is a base queue fixed to client id 0, channel 0 and true.
/// </summary>
public class LocalPackageQueue : PackageQueue {

	public LocalPackageQueue() : base(0, 0, true) {
	}
}
