unit Unit1;

interface

uses
  Windows, Messages, SysUtils, Classes, Graphics, Controls, Forms, Dialogs, StdCtrls, utils;

type
  TForm1 = class(TForm)
    Button1: TButton;
    Edit1: TEdit;
    procedure Button1Click(Sender: TObject);
    procedure FormCreate(Sender: TObject);
  private
    FCount: Integer;
    FName: string;
    procedure SetCount(const Value: Integer);
    function GetTitle: string; virtual;
  protected
    procedure DoIt; virtual; abstract;
  public
    constructor Create(AOwner: TComponent); override;
    destructor Destroy; override;
    property Count: Integer read FCount write SetCount default 0;
    property Name: string read FName write FName;
    property Title: string read GetTitle;
  end;

var
  Form1: TForm1;

implementation

{$R *.dfm}

constructor TForm1.Create(AOwner: TComponent);
begin
  inherited Create(AOwner);
  FCount := 0;
end;

destructor TForm1.Destroy;
begin
  inherited;
end;

procedure TForm1.SetCount(const Value: Integer);
begin
  if Value <> FCount then
    FCount := Value
  else
    Exit;
end;

function TForm1.GetTitle: string;
begin
  Result := Caption + ' (' + IntToStr(FCount) + ')';
end;

procedure TForm1.Button1Click(Sender: TObject);
var
  i: Integer;
  s: string;
begin
  s := '';
  for i := 0 to 9 do
  begin
    s := s + Chr(Ord('a') + i);
    if i mod 2 = 0 then Continue;
  end;
  case FCount of
    0: Edit1.Text := s;
    1, 2: Edit1.Text := 'few';
    3..9: begin Edit1.Text := 'many'; end;
  else
    Edit1.Text := 'lots';
  end;
  try
    Count := AddNumbers(FCount, 1);
  except
    on E: Exception do
      ShowMessage(E.Message);
  end;
  with Edit1 do
    Text := UpperCase(Text);
end;

procedure TForm1.FormCreate(Sender: TObject);
begin
  Caption := 'Hello';
  Count := 1;
end;

end.
