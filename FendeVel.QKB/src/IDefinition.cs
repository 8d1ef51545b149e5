/*
 * Declares a knowledge-base object that reports the datatype it uses.
 */
namespace FendeVel.QKB
{
public interface IDefinition : IQbject
{
  IDatatype Datatype { get; }
} // interface IDefinition
}
