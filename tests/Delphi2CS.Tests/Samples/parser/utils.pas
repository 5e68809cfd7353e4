unit Utils;

interface

{$I defs.inc}

const
  MaxItems = 100;
  Greeting: string = 'Hello';
  Primes: array[0..3] of Integer = (2, 3, 5, 7);
  Level: 1..5 = 3;

type
  TColorKind = (ckRed, ckGreen, ckBlue);
  TColorSet = set of TColorKind;
  PPoint2 = ^TPoint2;
  TPoint2 = record
    X, Y: Integer;
  end;
  TShape = packed record
    Name: string[20];
    case Kind: Integer of
      0: (Radius: Double);
      1: (Width, Height: Double);
  end;
  TNotify = procedure(Sender: TObject) of object;
  TCompare = function(A, B: Integer): Integer; stdcall;

var
  Counter: Integer;
  Points: array of TPoint2;
  Callback: procedure(Value: Integer); stdcall;

function AddNumbers(A, B: Integer): Integer;
procedure ResetCounter;
function Distance(const P, Q: TPoint2): Double;

implementation

{$IFDEF DEBUG}
const
  Mode = 'debug';
{$ELSE}
const
  Mode = 'release';
{$ENDIF}

function AddNumbers(A, B: Integer): Integer;
begin
  Result := A + B;
  Inc(Counter);
end;

procedure ResetCounter;
begin
  Counter := 0;
end;

function Distance(const P, Q: TPoint2): Double;
var
  dx, dy: Double;
begin
  dx := P.X - Q.X;
  dy := P.Y - Q.Y;
  Result := Sqrt(dx * dx + dy * dy);
  while Result > 1000 do
    Result := Result / 2;
  repeat
    Result := Result - 1;
  until Result < 10;
  if not (Result >= 0) and (dx <> dy) then
    raise Exception.Create('negative');
end;

initialization
  Counter := 0;
finalization
  Counter := -1;
end.
