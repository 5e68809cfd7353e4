%%
goal : PROGRAM IDENT ';' block DOT ;
block : BEGIN stmts END ;
stmts : | stmts stmt ';' ;
stmt : IDENT ASSIGN expr | IDENT '(' args ')' ;
args : expr | args ',' expr ;
expr : NUMBER | IDENT | expr '+' NUMBER | STRINGCONST ;
%%
