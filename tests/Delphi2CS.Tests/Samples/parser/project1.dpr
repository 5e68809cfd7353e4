program Project1;

uses
  Forms,
  unit1 in 'unit1.pas' {Form1},
  utils in 'utils.pas';

{$R *.res}

begin
  Application.Initialize;
  Application.CreateForm(TForm1, Form1);
  Application.Run;
end.
