/*
 * Exception without a message or data, told apart only by its type.
 */
using System;

public class ScriptException : Exception
{
  public ScriptException()
  {
  }
}
