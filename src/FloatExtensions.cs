/*
 * An inclusive range test, so IsInRange(5, 5, 5) is true.
 */
namespace DalreTra {
   public static class FloatExtensions{
      public static bool IsInRange(this float value, float minValue, float maxValue){
         return value >= minValue && value <= maxValue;
      }
   }
}
