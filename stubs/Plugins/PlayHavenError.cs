// Stand-in for the PlayHaven SDK's Error: what went wrong with a content request, handed to an
// ErrorHandler. No request reaches PlayHaven here, so none is made; the game reads nothing of it.
namespace PlayHaven
{
	public class Error
	{
	}
}
