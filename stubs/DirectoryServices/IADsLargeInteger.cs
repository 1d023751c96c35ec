// Stand-in for the ActiveDs COM interop type (no package serves it): the large integer a
// DirectoryEntry gives for 64-bit attributes such as pwdLastSet.
namespace ActiveDs
{
	public interface IADsLargeInteger
	{
		int HighPart { get; set; }
		int LowPart { get; set; }
	}
}
