/*
 * Static print that takes any object; its body is empty.
 */
using FMODUnity;
using PelbeLia;



public static class storm
{
    public static void print(object message)
    {
    }
}
