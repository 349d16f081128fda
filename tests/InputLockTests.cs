using Xunit;

/// The input-lock stack that main.cs builds on StackState: each lock pushes the state and sets it, each
/// pop by id or by handle restores what was saved.
public class InputLockTests
{
	[Fact]
	public void PushAndPopByIdAndByHandle()
	{
		var lockState = new StackState<bool>(1);
		var first = lockState.Push(); lockState.Value = true;
		var second = lockState.Push(); lockState.Value = true;
		var handle = lockState.PushHandle(); lockState.Value = true;
		Assert.Equal(3, lockState.Count);

		// Popping an entry below the top hands its saved state to the entry above it.
		lockState.Pop(first);
		Assert.Equal(2, lockState.Count);
		Assert.True(lockState.Value);

		handle.Dispose();
		handle.Dispose();
		Assert.Equal(1, lockState.Count);
		Assert.True(lockState.Value);

		lockState.Pop(second);
		Assert.Equal(0, lockState.Count);
		Assert.False(lockState.Value);
		Assert.Throws<System.InvalidOperationException>(() => lockState.Pop());
	}
}
