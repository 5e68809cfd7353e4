unit First;

interface

uses
  SysUtils, Classes, Graphics, Forms, Dialogs, StdCtrls, calc;

type
  TFirstForm = class(TForm)
    Button1: TButton;
    Edit1: TEdit;
    procedure Button1Click(Sender: TObject);
  private
    FTotal: Integer;
  end;

var
  FirstForm: TFirstForm;

implementation

{$R *.dfm}

procedure TFirstForm.Button1Click(Sender: TObject);
var
  List: TStringList;
begin
  List := TStringList.Create;
  try
    List.Add(Edit1.Text);
    FTotal := Twice(List.Count);
    if MessageDlg('Again?', mtConfirmation, [mbYes, mbNo], 0) = mrYes then
      ShowMessage(IntToStr(FTotal));
  finally
    List.Free;
  end;
end;

end.
