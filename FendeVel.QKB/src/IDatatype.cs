/*
 * Declares a knowledge-base object that also offers an example string.
 */
namespace FendeVel.QKB
{
public interface IDatatype : IQbject
{
  string Example { get; }
} // interface IDatatype
}
