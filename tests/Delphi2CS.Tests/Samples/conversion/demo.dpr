program Demo;

uses
  Forms,
  first in 'first.pas' {FirstForm},
  second in 'second.pas' {Form1},
  calc in 'calc.pas';

{$R *.res}

begin
  Application.Initialize;
  Application.CreateForm(TFirstForm, FirstForm);
  Application.Run;
end.
