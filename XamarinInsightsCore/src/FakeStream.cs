/*
 * An in-memory stream that, when disposed, passes a copy of everything written to it to its
 * IsDisposing listeners before the buffer is released.
 */
using System.IO;

internal class FakeStreamDisposingEventArgs
{
	public byte[] ReadBuffer;
}

internal delegate void IsDisposingEventHandler(object sender, FakeStreamDisposingEventArgs eventArgs);

internal class FakeStream : MemoryStream
{
	public event IsDisposingEventHandler IsDisposing;

	public FakeStream()
	{
	}

	protected override void Dispose(bool disposing)
	{
		// Only on explicit disposal, not finalization. ToArray copies the whole buffer whatever
		// the current position is.
		if (disposing && IsDisposing != null)
		{
			IsDisposing(this, new FakeStreamDisposingEventArgs { ReadBuffer = ToArray() });
		}

		base.Dispose(disposing);
	}
}
