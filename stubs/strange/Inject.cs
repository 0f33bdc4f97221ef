// Stand-in for StrangeIoC (strange): the [Inject] attribute marking public properties to fill.
using System;

[AttributeUsage(AttributeTargets.Property, Inherited = true)]
public class InjectAttribute : Attribute
{
}
