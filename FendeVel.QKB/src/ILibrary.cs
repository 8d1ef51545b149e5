/*
 * Declares a named object with editable metadata and lock and unlock calls.
 */
namespace FendeVel.QKB
{
public interface ILibrary : IQbject
{
  string FriendlyName { get; set; }
  string Description { get; set; }
  string Owner { get; set; }
  void Lock();
  void Unlock();
} // interface ILibrary
}
