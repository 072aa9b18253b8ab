namespace CalKj.Core.Models
{
    /// <summary>
    /// Body Mass Index Category
    /// </summary>
    public enum WeightCategory
    {
        VeryUnderWeight = 0,
        UnderWeight = 1,
        HealthyWeight = 2,
        LittleOverWeight = 3,
        OverWeight = 4,
        Obese = 5
    }
}
