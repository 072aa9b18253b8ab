/*
 * Exercise calculations from a Profile: one returns an ExerciseItem for a kilojoule amount, the
 * other returns energy for given minutes as text.
 */
using System.Threading.Tasks;
using CalKj.Core.Models;

namespace CalKj.Core.Services.Contracts.Calculators
{
    public interface IExerciseCalculationService
    {
        Task<ExerciseItem> CalculateExercise(Profile profile, double kiloJoules, ExerciseItem exercise);
        Task<string> CalculateEnergyFromExercise(Profile profile, int minutes, ExerciseItem exercise, ConversionDirection conversionDirection);
    }
}
