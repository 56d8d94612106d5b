/*
 * A received network message with a command id, a payload stream and a handled flag.
 */
using System.IO;

public interface INetData
{
	bool isHandled { get; set; }

	int cmd { get; }

	MemoryStream GetMemoryStream();
}
