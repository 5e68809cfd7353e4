/// <summary>
/// The members are positional: each value is the index of a name in the sorted functionNames array
/// in DialogFunctions.cs, so the members must follow that array and must not be reordered or
/// inserted.
/// </summary>
public enum DialogKind
{
  CreateMessageDialog,
  FileDialogFormClass,
  ForceCurrentDirectory,
  InputBox,
  InputQuery,
  IsAbortResult,
  IsNegativeResult,
  IsPositiveResult,
  LoginDialog,
  LoginDialogEx,
  MessageDlg,
  MessageDlgPos,
  MessageDlgPosHelp,
  PromptForFilename,
  RegisterFilePreviewer,
  RemoteLoginDialog,
  SelectDirectory,
  ShowMessage,
  ShowMessageFmt,
  ShowMessagePos,
  StripAllFromResult,
  UnregisterFilePreviewer
}
