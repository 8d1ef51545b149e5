/*
 * Declares a definition that turns an input string into a match code.
 */
namespace FendeVel.QKB
{
public interface IMatchDefn : IDefinition
{
  string Matchcode (string input, uint sens);
} // interface IMatchDefn
}
