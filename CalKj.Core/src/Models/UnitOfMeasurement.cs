/*
 * Measurement systems numbered from 1, so the default value 0 names neither.
 */
namespace CalKj.Core.Models
{
    public enum UnitOfMeasurement
    {
        Metric = 1,
        Imperial = 2
    }
}
